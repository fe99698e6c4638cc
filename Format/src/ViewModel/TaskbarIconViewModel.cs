/*
 * Backs the tray icon's menu with commands that show, hide or shut down the application's main
 * window.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Windows;
namespace Format.ViewModel
{
    public class TaskbarIconViewModel:ViewModelBase
    {
        public RelayCommand ShowWindowCommand { get; private set; }
        public RelayCommand HideWindowCommand { get; private set; }
        public RelayCommand ExitApplicationCommand { get; private set; }
        public TaskbarIconViewModel()
        {
            ShowWindowCommand = new RelayCommand(ShowWindowCommandExecuted, false);
            ExitApplicationCommand = new RelayCommand(ExitApplicationCommandExecuted, false);
            HideWindowCommand = new RelayCommand(HideWindowCommandExecuted, false);
        }

        /// <summary>
        /// Hiding keeps the window alive so that ShowWindowCommand can show it again; nothing
        /// happens when there is no main window.
        /// </summary>
        private void HideWindowCommandExecuted()
        {
            if (Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.Hide();
            }
        }

        private void ExitApplicationCommandExecuted()
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// When no main window exists, a new MainWindow is created and made the application's main
        /// window before it is shown; an existing hidden one is shown again.
        /// </summary>
        private void ShowWindowCommandExecuted()
        {
            if (Application.Current.MainWindow == null)
            {
                Application.Current.MainWindow = new MainWindow();
            }
            Application.Current.MainWindow.Show();
        }

    }
}
