/*
 * Drives a single FFME MediaElement (MediaElementCollection.CutMediaElement) for previewing and
 * cutting a clip, keeping playback inside a range of BeginValue to EndValue seconds. MediaOpened
 * must run when media opens: it sets the range to the known duration and subscribes the state and
 * position handlers, which then drive the button flags, the throttled CurrentPosition and
 * CustomMediaElementState. StartCutCommand derives FileName and shows the settings dialog, and
 * ConfirmCommand runs CmdVideoCutHelper on a worker task behind a simulated progress dialog, then
 * opens the output. CloseCommand closes the media and resets the panel for the playlist.
 */
using FactoryControl;
using FactoryModel.Model;
using FactoryService.Helper;
using FactoryService.Util;
using FormatFactory.Utility;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using MaterialDesignThemes.Wpf;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Format.Controls;
using Format.Utility;
using Microsoft.WindowsAPICodePack.Dialogs;
using Unosquare.FFME;
using Unosquare.FFME.Common;

namespace Format.ViewModel
{
    public class ControllerPanelViewModel : ViewModelBase
    {
        /// <summary>
        /// Created for each cut in ConfirmCommandExecuted and shared by two tasks. The cut task
        /// cancels it in its finally block, which ends the progress loop, and the loop then sets it
        /// to null.
        /// </summary>
        private CancellationTokenSource tokenSource;

        private bool m_IsMediaOpen = false;

        private bool m_PlayButtonVisibility;

        private bool m_StopButtonVisibility;

        private bool m_PauseButtonVisibility;

        private bool m_IsLoopingMediaEnabled;

        /// <summary>
        /// Cut range end in seconds on the media timeline; MediaOpened sets it to the natural
        /// duration.
        /// </summary>
        private double endValue;

        /// <summary>
        /// Cut range start in seconds; MediaOpened and CloseCommandExecuted reset it to 0.
        /// </summary>
        private double beginValue;

        private string fileName;

        private string folderName;

        /// <summary>
        /// Set to Playing or Stop by the state and position handlers; other states leave it
        /// unchanged.
        /// </summary>
        public CustomMediaElementState CustomMediaElementState = CustomMediaElementState.Pause;

        /// <summary>
        /// Runs only while the media reports Play, and limits how often CurrentPosition is
        /// refreshed from position events.
        /// </summary>
        private System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();

        private TimeSpan currentPosition = TimeSpan.Zero;

        public ControllerPanelViewModel()
        {
            // The commands are built with no CanExecute predicate, so MVVM Light reports each of
            // them as always executable.
            PlayCommand = new RelayCommand(PlayCommandExecuted);
            PauseCommand = new RelayCommand(PauseCommandExecuted);
            StopCommand = new RelayCommand(StopCommandExecuted);
            ToggleFullscreenCommand = new RelayCommand(ToggleFullscreenCommandExecuted);
            StartCutCommand = new RelayCommand(StartCutCommandExecuted);
            CloseCommand = new RelayCommand(CloseCommandExecuted);
            PreStartCommand = new RelayCommand(PreStartCommandExecuted);
            ConfirmCommand = new RelayCommand(ConfirmCommandExecuted);
            CancelCommand = new RelayCommand(CancelCommandExecuted);
            OpenFolderCommand = new RelayCommand(OpenFolderCommandExecuted);
        }

        private void OpenFolderCommandExecuted()
        {
            // FolderName changes only when the picker returns OK; cancelling keeps the previous
            // value or the default from the getter.
            CommonOpenFileDialog dialog = new CommonOpenFileDialog();
            dialog.IsFolderPicker = true;
            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                FolderName = dialog.FileName;
            }
        }

        private void CancelCommandExecuted()
        {
            // Closes the open dialog, the cut settings, without starting a cut.
            DialogHost.CloseDialogCommand.Execute(null, null);
        }

        /// <summary>
        /// Closes the settings dialog and shows the progress view in "RootDialog". The rest runs on
        /// a pool thread: it makes sure the folder exists, starts the progress loop, and runs the
        /// cut.
        /// </summary>
        private void ConfirmCommandExecuted()
        {
            DialogHost.CloseDialogCommand.Execute(null, null);
            VideoJoinProgress videoJoinProgress = new VideoJoinProgress();
            DialogHost.Show(videoJoinProgress, "RootDialog", RootDialog.ClosingEventHandler);
            Task.Run(() =>
            {
                if (!Directory.Exists(FolderName))
                {
                    Directory.CreateDirectory(FolderName);
                }
                // RunVideoCut takes the name by ref and may change it. The progress lambda
                // captures this same local, so the file it opens is the name left after
                // RunVideoCut returns.
                string outFileName = FileName;
                // Must be assigned before the inner task starts, because the loop reads
                // tokenSource on its first pass.
                this.tokenSource = new CancellationTokenSource();
                double progress = 0;
                // The progress shown is simulated; it is not read from the cut. It rises 1 per 200
                // ms tick up to 10, so 10 is reached after about 2 s. After that each tick adds
                // 0.01 to 0.19, and it stops climbing once above 99. The loop ends only when the
                // token is cancelled after RunVideoCut returns or throws.
                Task.Run(() =>
                {
                    Random rd = new Random();
                    while (!tokenSource.IsCancellationRequested)
                    {
                        if (progress < 10)
                        {
                            progress = progress > 99 ? progress : progress + 1;
                        }
                        else
                        {
                            // Next(1, 20) excludes 20, so steps are 0.01 to 0.19, with a mean near
                            // 0.10. Going from 10 to 99 therefore takes about 890 ticks, roughly
                            // 178 seconds at 200 ms a tick.
                            double step = rd.Next(1, 20) / 100.0;
                            progress = progress > 99 ? progress : progress + step;
                        }
                        videoJoinProgress.ProgressUpdate(progress);
                        System.Threading.Thread.Sleep(200);
                    }
                    this.tokenSource = null;
                    // The loop runs on a pool thread, so closing the dialog and opening the output
                    // are marshalled to the UI dispatcher.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        videoJoinProgress.Close();
                        DialogHost.CloseDialogCommand.Execute(null, videoJoinProgress);
                        ProcessHelper.OpenCommandFileExecuted(outFileName);
                    });
                });
                // Built from the playlist's currently selected cut model at the moment of
                // confirmation.
                CmdVideoCutHelper helper = new CmdVideoCutHelper(App.Locator.PlayListPanel.CurrentVideoCutModel, null);
                try
                {
                    // FolderName goes through its getter, so an empty folder name becomes
                    // ValueBase.CutVideoDirectory.
                    helper.RunVideoCut(BeginValue, EndValue, FolderName, ref outFileName);
                }
                finally
                {
                    // Because this is in finally, the progress loop ends and the dialog closes
                    // whether RunVideoCut returns or throws.
                    tokenSource.Cancel();
                }
            });
        }

        private async void PreStartCommandExecuted()
        {
            // Previews the chosen range from its start: jumps to BeginValue, then plays.
            CurrentPosition = TimeSpan.FromSeconds(BeginValue);
            await MediaElementCollection.CutMediaElement.Seek(CurrentPosition);
            await MediaElementCollection.CutMediaElement.Play();
        }

        private void StartCutCommandExecuted()
        {
            // The extension is stripped and "_cut" is appended, so "clip.mp4" gives "clip_cut". A
            // title with no '.' is kept whole.
            int index = App.Locator.PlayListPanel.CurrentVideoCutModel.Title.LastIndexOf('.');
            FileName = (index < 0 ? App.Locator.PlayListPanel.CurrentVideoCutModel.Title : App.Locator.PlayListPanel.CurrentVideoCutModel.Title.Substring(0, index)) + "_cut";
            // ConfirmCommandExecuted later reads the FileName set here, along with FolderName,
            // BeginValue and EndValue.
            var view = new CutSetting();
            DialogHost.Show(view, "RootDialog", RootDialog.ClosingEventHandler);
        }

        private void ToggleFullscreenCommandExecuted()
        {
            var window = Application.Current.MainWindow;
            // Maximized is treated as fullscreen: the display timeout is disabled and the main
            // menu hidden. Restoring undoes both.
            if (window.WindowState == WindowState.Maximized)
            {
                window.WindowState = WindowState.Normal;
                WindowStatus.EnableDisplayTimeout();
                App.Locator.Main.ShowMenu = true;
            }
            else
            {
                window.WindowState = WindowState.Maximized;
                WindowStatus.DisableDisplayTimeout();
                App.Locator.Main.ShowMenu = false;
            }
        }

        private async void PauseCommandExecuted()
        {
            // These flags are set before the pause completes. The state handler overwrites them
            // when the Pause state arrives, leaving PlayButtonVisibility true and
            // PauseButtonVisibility false.
            this.PlayButtonVisibility = false;
            this.PauseButtonVisibility = true;
            Unosquare.FFME.MediaElement media = MediaElementCollection.CutMediaElement;
            await media.Pause();
        }

        private async void StopCommandExecuted()
        {
            this.PlayButtonVisibility = false;
            this.PauseButtonVisibility = true;
            Unosquare.FFME.MediaElement media = MediaElementCollection.CutMediaElement;
            // After stopping, it rewinds to BeginValue so the next Play starts at the range start.
            await media.Stop();
            CurrentPosition = TimeSpan.FromSeconds(BeginValue);
            await media.Seek(CurrentPosition);
        }

        private async void PlayCommandExecuted()
        {
            var media = MediaElementCollection.CutMediaElement;
            this.PlayButtonVisibility = true;
            this.PauseButtonVisibility = false;
            // A stopped element is seeked before playing. If the stored position is within 0.2 s
            // of the end (end 30, position 29.85), playback restarts at BeginValue; otherwise it
            // resumes from CurrentPosition.
            if (media.MediaState == MediaPlaybackState.Stop)
            {
                if (CurrentPosition.TotalSeconds >= endValue - 0.2)
                {
                    CurrentPosition = TimeSpan.FromSeconds(BeginValue);
                }
                await media.Seek(CurrentPosition);
            }
            await media.Play();
        }

        public void CloseCommandExecuted()
        {
            Unosquare.FFME.MediaElement media = MediaElementCollection.CutMediaElement;
            // The async lambda's Invoke returns at its first pending await. The flag resets and
            // BeginValue = 0 then run on the dispatcher after Close completes. EndValue is not
            // reset here.
            Application.Current.Dispatcher.Invoke(new Action(async () =>
            {
                if (media != null)
                {
                    media.Background = new SolidColorBrush(Colors.White);
                    // Close is skipped when the element is already closed.
                    if (media.MediaState != MediaPlaybackState.Close)
                    {
                        await media.Close();
                    }
                }
                this.StopButtonVisibility = false;
                this.IsMediaOpen = false;
                App.Locator.IsPlaylistPanelOpen = true;
                this.BeginValue = 0;
            }));
        }

        internal void MediaOpened(object sender, MediaOpenedEventArgs e)
        {
            Unosquare.FFME.MediaElement media = sender as Unosquare.FFME.MediaElement;
            StopButtonVisibility = true;
            // The range and position are reset only when the duration is known; listeners on
            // OpenNewMediaFileToken are notified only in that case too.
            if (media.NaturalDuration.HasValue)
            {
                this.BeginValue = 0;
                this.EndValue = media.NaturalDuration.Value.TotalSeconds;
                this.CurrentPosition = TimeSpan.Zero;
                Messenger.Default.Send<object>(null, RegisterTokenHelper.OpenNewMediaFileToken);
            }
            // Each handler is removed before it is added, so opening several files on the same
            // element still leaves one subscription each.
            media.MediaStateChanged -= Media_MediaStateChanged;
            media.MediaStateChanged += Media_MediaStateChanged;
            media.PositionChanged -= Media_PositionChanged;
            media.PositionChanged += Media_PositionChanged;
        }

        private async void Media_PositionChanged(object sender, PositionChangedEventArgs e)
        {
            Unosquare.FFME.MediaElement media = MediaElementCollection.CutMediaElement;
            // Past the range end, the element is sent back to BeginValue and stopped, so playback
            // never continues beyond EndValue. Before BeginValue, it jumps forward to the range
            // start.
            if (media.Position > TimeSpan.FromSeconds(this.EndValue))
            {
                await media.Seek(TimeSpan.FromSeconds(this.BeginValue));
                await media.Stop();
                CustomMediaElementState = CustomMediaElementState.Stop;
            }
            else if (media.Position < TimeSpan.FromSeconds(this.BeginValue))
            {
                await media.Seek(TimeSpan.FromSeconds(this.BeginValue));
            }
            // CurrentPosition is refreshed only when more than 200 ms have passed. With events
            // every 50 ms, about every fifth event updates it. Nothing is refreshed while the
            // watch is stopped.
            if (watch.IsRunning && watch.ElapsedMilliseconds > 200)
            {
                watch.Restart();
                CurrentPosition = media.Position;
            }
        }

        public TimeSpan CurrentPosition
        {
            get
            {
                return currentPosition;
            }

            set
            {
                // MVVM Light's Set raises PropertyChanged only when the value actually changes.
                Set(ref currentPosition, value);
            }
        }

        private void Media_MediaStateChanged(object sender, MediaStateChangedEventArgs e)
        {
            Unosquare.FFME.MediaElement media = sender as Unosquare.FFME.MediaElement;
            // Manual states are ignored. Close falls through every branch untouched, leaving flags
            // and the watch as they were.
            if (e.MediaState == MediaPlaybackState.Manual)
            {
                return;
            }
            else if (e.MediaState == MediaPlaybackState.Play)
            {
                // Entering Play marks the media open, which fires the IsMediaOpen callback, hides
                // the playlist panel and clears the main waiting flag.
                this.IsMediaOpen = true;
                App.Locator.IsPlaylistPanelOpen = false;
                this.PlayButtonVisibility = false;
                this.PauseButtonVisibility = true;
                // A black background is shown while playing. CloseCommandExecuted sets it back to
                // white.
                media.Background = new SolidColorBrush(Colors.Black);
                App.Locator.Main.IsWaiting = false;
                watch?.Start();
                CustomMediaElementState = CustomMediaElementState.Playing;
            }
            else if (e.MediaState == MediaPlaybackState.Stop)
            {
                this.PlayButtonVisibility = true;
                this.PauseButtonVisibility = false;
                watch?.Stop();
                CustomMediaElementState = CustomMediaElementState.Stop;
            }
            else if (e.MediaState != MediaPlaybackState.Close)
            {
                // Other states, such as Pause, reset the buttons and stop the watch but leave
                // CustomMediaElementState unchanged.
                this.PlayButtonVisibility = true;
                this.PauseButtonVisibility = false;
                this.watch?.Stop();
            }
        }

        public RelayCommand PlayCommand { get; private set; }

        public RelayCommand PauseCommand { get; private set; }

        public RelayCommand StopCommand { get; private set; }

        public RelayCommand ToggleFullscreenCommand { get; private set; }

        public RelayCommand CloseCommand { get; private set; }

        public RelayCommand StartCutCommand { get; private set; }

        public RelayCommand PreStartCommand { get; set; }

        public RelayCommand ConfirmCommand { get; set; }

        public RelayCommand CancelCommand { get; set; }

        public RelayCommand OpenFolderCommand { get; set; }

        public bool IsMediaOpen
        {
            get
            {
                return m_IsMediaOpen;
            }

            // The change notification is raised before the callback. True is passed to the
            // callback on a pool thread after a 100 ms delay; false is passed at once on the
            // caller's thread.
            set
            {
                this.m_IsMediaOpen = value;
                this.RaisePropertyChanged("IsMediaOpen");

                if (value)
                {
                    Task.Run(() =>
                    {
                        System.Threading.Thread.Sleep(100);
                        AdsActionHelper.CutAdsjumboActionMediaOpen?.Invoke(value);
                    });
                }
                else
                {
                    AdsActionHelper.CutAdsjumboActionMediaOpen?.Invoke(value);
                }
            }
        }

        public bool PlayButtonVisibility
        {
            get
            {
                return m_PlayButtonVisibility;
            }

            set
            {
                this.m_PlayButtonVisibility = value;
                this.RaisePropertyChanged("PlayButtonVisibility");
            }
        }

        public bool StopButtonVisibility
        {
            get
            {
                return m_StopButtonVisibility;
            }

            set
            {
                this.m_StopButtonVisibility = value;
                this.RaisePropertyChanged("StopButtonVisibility");
            }
        }

        public bool PauseButtonVisibility
        {
            get
            {
                return m_PauseButtonVisibility;
            }

            set
            {
                this.m_PauseButtonVisibility = value;
                this.RaisePropertyChanged("PauseButtonVisibility");
            }
        }

        public bool IsLoopingMediaEnabled
        {
            get
            {
                return m_IsLoopingMediaEnabled;
            }

            set
            {
                this.m_IsLoopingMediaEnabled = value;
                this.RaisePropertyChanged("IsLoopingMediaEnabled");
            }
        }

        /// <summary>
        /// Raises the notification even when the value is unchanged. No ordering against BeginValue
        /// is enforced here.
        /// </summary>
        public double EndValue
        {
            get
            {
                return endValue;
            }

            set
            {
                endValue = value;
                this.RaisePropertyChanged("EndValue");
            }
        }

        public double BeginValue
        {
            get
            {
                return this.beginValue;
            }

            set
            {
                this.beginValue = value;
                this.RaisePropertyChanged("BeginValue");
            }
        }

        /// <summary>
        /// Holds the base name without extension, set by StartCutCommandExecuted. RunVideoCut
        /// receives a copy of it by ref.
        /// </summary>
        public string FileName
        {
            get
            {
                return fileName;
            }

            set
            {
                fileName = value;
                RaisePropertyChanged("FileName");
            }
        }

        public string FolderName
        {
            get
            {
                // Empty or whitespace names are replaced by ValueBase.CutVideoDirectory and
                // stored, so the default sticks after the first read.
                if (string.IsNullOrWhiteSpace(folderName))
                {
                    folderName = ValueBase.CutVideoDirectory;
                }
                return folderName;
            }

            set
            {
                Set(ref folderName, value);
            }
        }
    }
}
