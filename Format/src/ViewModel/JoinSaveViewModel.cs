using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using FactoryService.Helper;
using FactoryService.Util;
using Format.Utility;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using MaterialDesignThemes.Wpf;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace Format.ViewModel
{
    /// <summary>
    /// The join's save dialog (SaveSetting): output name, folder and size, and the join itself.
    /// </summary>
    public class JoinSaveViewModel : ViewModelBase
    {
        private string fileName;
        private string folderName;
        private string width;
        private string height;

        public JoinSaveViewModel()
        {
            ConfirmCommand = new RelayCommand(ConfirmCommandExecuted);
            OpenFolderCommand = new RelayCommand(OpenFolderCommandExecuted);
        }

        public RelayCommand ConfirmCommand { get; private set; }
        public RelayCommand OpenFolderCommand { get; private set; }

        /// <summary>
        /// Name of the joined file, without extension.
        /// </summary>
        public string FileName
        {
            get => fileName;
            set => Set(ref fileName, value);
        }

        /// <summary>
        /// A blank folder falls back to the default join directory.
        /// </summary>
        public string FolderName
        {
            get
            {
                if (string.IsNullOrWhiteSpace(folderName))
                {
                    folderName = ValueBase.JoinVideoDirectory;
                }
                return folderName;
            }
            set => Set(ref folderName, value);
        }

        public string Width
        {
            get => width;
            set => Set(ref width, value);
        }

        public string Height
        {
            get => height;
            set => Set(ref height, value);
        }

        private void OpenFolderCommandExecuted()
        {
            CommonOpenFileDialog dialog = new CommonOpenFileDialog();
            dialog.IsFolderPicker = true;
            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                FolderName = dialog.FileName;
            }
        }

        /// <summary>
        /// Closes the dialog, shows SaveWindow and joins the listed clips off the UI thread; the
        /// written file is then shown in the shell.
        /// </summary>
        private void ConfirmCommandExecuted()
        {
            DialogHost.CloseDialogCommand.Execute(null, null);
            var models = App.Locator.JoinListPanel.JoinListModels.ToList();
            double total = models.Sum(m => m.Duration.TotalSeconds);
            int joinWidth = int.Parse(Width);
            int joinHeight = int.Parse(Height);
            string outFileName = FileName;
            string folder = FolderName;
            var saveWindow = PageNavigateHelper.SaveWindow;
            saveWindow.SetRate(Width, Height);
            saveWindow.Owner = Application.Current.MainWindow;
            saveWindow.Show();
            Task.Run(() =>
            {
                try
                {
                    new CmdVideoJoinHelper(models, time => saveWindow.ProgressUpdate(time.TotalSeconds / total * 100))
                        .RunVideoJoin(joinWidth, joinHeight, folder, ref outFileName);
                }
                finally
                {
                    // The window closes also when the join throws, as the cut's progress does.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        saveWindow.Close();
                        ProcessHelper.OpenCommandFileExecuted(outFileName);
                    });
                }
            });
        }
    }
}
