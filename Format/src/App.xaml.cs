using System.Windows;
using Format.ViewModel;

namespace Format
{
    public partial class App : Application
    {
    }
}
