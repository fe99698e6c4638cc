using System.Windows.Controls;

namespace FactoryControl
{
    /// <summary>
    /// Menu entry of the main window's side menu; it keeps the look of a plain radio button.
    /// </summary>
    public class CustomRadioButton : RadioButton
    {
    }
}
