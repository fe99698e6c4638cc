using System.Windows;
using Format.ViewModel;

namespace Format
{
    public partial class App : Application
    {
        /// <summary>
        /// Shared locator. MainWindow.xaml binds its DataContext to Main through this static field.
        /// </summary>
        public static Locator Locator = new Locator();
    }
}
