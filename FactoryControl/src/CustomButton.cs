using System.Windows.Controls;

namespace FactoryControl
{
    /// <summary>
    /// Button of the main window's side menu; it keeps the look of a plain button.
    /// </summary>
    public class CustomButton : Button
    {
    }
}
