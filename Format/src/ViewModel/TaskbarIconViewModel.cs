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
            ShowWindowCommand = new RelayCommand(ShowWindowCommandExcuted, false);
            ExitApplicationCommand = new RelayCommand(ExitApplicationCommandExcuted, false);
            HideWindowCommand = new RelayCommand(HideWindowCommandExcuted, false);
        }

        /// <summary>
        /// Hiding only makes the window invisible. The tray icon can show it again.
        /// </summary>
        private void HideWindowCommandExcuted()
        {
            if (Application.Current.MainWindow != null)
            {
                Application.Current.MainWindow.Hide();
            }
        }

        private void ExitApplicationCommandExcuted()
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// If there is no main window, a new one is created before it is shown.
        /// </summary>
        private void ShowWindowCommandExcuted()
        {
            if (Application.Current.MainWindow == null)
            {
                Application.Current.MainWindow = new MainWindow();
            }
            Application.Current.MainWindow.Show();
        }

    }
}
