using System.Windows;
using MaterialDesignThemes.Wpf;

namespace Format
{
    /// <summary>
    /// The main window's dialog host, named "RootDialog" in MainWindow.xaml.
    /// </summary>
    public static class RootDialog
    {
        /// <summary>
        /// Runs when a dialog of the host closes: the keyboard goes back to the main window.
        /// </summary>
        public static void ClosingEventHandler(object sender, DialogClosingEventArgs eventArgs)
        {
            Application.Current.MainWindow?.Focus();
        }
    }
}
