/*
 * Keeps a list of media files to be joined and plays them one after another through a single FFME
 * MediaElement, as if they were one timeline. JoinListModels is the list on screen, filtered by
 * the search string, and AllVideoJoinModels holds every accepted clip. Each shown item's Id is its
 * index in JoinListModels, and the playback code reads neighbours by that Id. AllDuration is the
 * sum of accepted durations, and CurrentDuration is the position on the joined timeline. Player
 * events and messenger seeks convert between a joined-timeline position and an item plus an offset
 * by walking the item durations in order. The save command checks the total length, then opens the
 * format dialog with a default name and the largest width and height.
 */
using FactoryModel.Model;
using FactoryService.Util;
using Format.Utility;
using Format.View;
using FormatFactory.Utility;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using MaterialDesignThemes.Wpf;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Unosquare.FFME;
using Unosquare.FFME.Common;

namespace Format.ViewModel
{
    /// <summary>
    /// View model for the join panel; the player instance is supplied from outside through
    /// JoinMediaElement and must be set before any play, pause or seek command runs.
    /// </summary>
    public class JoinListPanelViewModel : ViewModelBase
    {
        public RelayCommand AddVideoCommand { get; private set; }
        public RelayCommand RemoveAllCommand { get; private set; }
        public RelayCommand<JoinListModel> OpenCommand { get; private set; }
        public RelayCommand<JoinListModel> RemovePlaylistItemCommand { get; set; }

        public RelayCommand PlayCommand { get; private set; }
        public RelayCommand PauseCommand { get; private set; }
        public RelayCommand PreStartCommand { get; private set; }
        public RelayCommand SaveJoinCommand { get; set; }

        /// <summary>
        /// Backing field is created on first read of JoinListModels; some methods read the field
        /// directly, so they see null until the property has been read once.
        /// </summary>
        private ObservableCollection<JoinListModel> joinListModels;
        public ObservableCollection<JoinListModel> JoinListModels
        {
            get
            {
                if (joinListModels == null)
                {
                    joinListModels = new ObservableCollection<JoinListModel>();
                }

                return joinListModels;
            }
            // Filtering replaces the whole collection instead of changing it, so this setter
            // raises the change that makes the view rebind.
            private set
            {
                joinListModels = value;
                base.RaisePropertyChanged("JoinListModels");
            }
        }

        private ObservableCollection<JoinListModel> allVideoJoinModels;
        /// <summary>
        /// Holds every accepted clip, whatever the current search, and is the source that
        /// PlaylistSearchString filters from. The same model objects are shared with
        /// JoinListModels.
        /// </summary>
        private ObservableCollection<JoinListModel> AllVideoJoinModels
        {
            get
            {
                if (allVideoJoinModels == null)
                {
                    allVideoJoinModels = new ObservableCollection<JoinListModel>();
                }

                return allVideoJoinModels;
            }
            set
            {
                Set(ref allVideoJoinModels, value);
            }
        }

        private JoinListModel currentJoinListModel;
        /// <summary>
        /// 当前选择视频
        /// </summary>
        public JoinListModel CurrentJoinListModel
        {
            get { return currentJoinListModel; }
            // Selecting an item resets customMediaElementState to Stop, so a Stop event that
            // arrives before the new item's Play event is not handled as the end of the previous
            // item by MediaStateChanged.
            set
            {
                currentJoinListModel = value;
                base.RaisePropertyChanged("CurrentJoinListModel");
                customMediaElementState = CustomMediaElementState.Stop;
            }
        }

        private TimeSpan allDuration;
        /// <summary>
        /// 总视频时长
        /// </summary>
        public TimeSpan AllDuration
        {
            get => allDuration;
            // Grows in AddJoinVideo and shrinks on removal; it is the divisor for each item's
            // Percent and the value tested against 180 seconds before saving.
            set { Set(ref allDuration, value); }
        }

        private TimeSpan currentDuration;
        /// <summary>
        /// 当前播放视频总时长
        /// </summary>
        public TimeSpan CurrentDuration
        {
            get => currentDuration;
            // Holds a position on the joined timeline: the player position plus the durations of
            // all earlier items, as set by MediaStateChanged and PositionChangeAction.
            set { Set(ref currentDuration, value); }
        }
        /// <summary>
        /// 视频列表 是否可见
        /// </summary>
        private bool isJoinListPanelOpen = true;
        /// <summary>
        /// Starts true and is set false when playback starts or when added clips leave the list
        /// non-empty.
        /// </summary>
        public bool IsJoinListPanelOpen
        {
            get { return isJoinListPanelOpen; }
            set { Set(ref isJoinListPanelOpen, value); }
        }
        private bool isShowControlOpen = false;
        /// <summary>
        /// 底部控制的视频是否显示（显示则外面视频列表key 隐藏）
        /// </summary>
        public bool IsShowControlOpen
        {
            // Follows whether the list has items; it is set false again by Reset and
            // CloseCommandExecuted.
            get { return isShowControlOpen; }
            set { Set(ref isShowControlOpen, value); }
        }
        private MediaElement m_JoinMediaElement;
        /// <summary>
        /// 合并视频player 使用ViewModelLocator绑定
        /// </summary>
        public MediaElement JoinMediaElement
        {
            get
            {
                return m_JoinMediaElement;
            }

            set
            {
                m_JoinMediaElement = value;
                RaisePropertyChanged("JoinMediaElement");
            }
        }

        /// <summary>
        /// 是否加载视频 使用ViewModelLocator绑定
        /// </summary>
        private bool m_IsMediaOpen;
        public bool IsMediaOpen
        {
            get
            {
                return m_IsMediaOpen;
            }
            set
            {
                m_IsMediaOpen = value;
                RaisePropertyChanged("IsMediaOpen");
            }
        }

        /// <summary>
        /// The play button starts visible and the pause button hidden; MediaStateChanged swaps them
        /// on Play and swaps them back on every other state except Close.
        /// </summary>
        private bool m_PlayButtonVisibility = true;
        /// <summary>
        /// 视频缓存 播放暂停按钮 使用ViewModelLocator绑定
        /// </summary>
        public bool PlayButtonVisibility
        {
            get
            {
                return m_PlayButtonVisibility;
            }
            set
            {
                m_PlayButtonVisibility = value;
                RaisePropertyChanged("PlayButtonVisibility");
            }
        }

        private bool m_PauseButtonVisibility;
        public bool PauseButtonVisibility
        {
            get
            {
                return m_PauseButtonVisibility;
            }
            set
            {
                m_PauseButtonVisibility = value;
                RaisePropertyChanged("PauseButtonVisibility");
            }
        }

        private string m_PlaylistSearchString;
        public string PlaylistSearchString
        {
            get
            {
                return m_PlaylistSearchString;
            }
            // The match is a case-sensitive substring test against the full file path, not the
            // title. Items hidden by the filter keep their old Ids, because only the shown items
            // are renumbered.
            set
            {
                m_PlaylistSearchString = value;
                if (!string.IsNullOrWhiteSpace(m_PlaylistSearchString))
                {
                    JoinListModels = new ObservableCollection<JoinListModel>(AllVideoJoinModels.Where(c => c.FileSource.Contains(m_PlaylistSearchString)));
                }
                else
                {
                    JoinListModels = new ObservableCollection<JoinListModel>(AllVideoJoinModels);
                }
                // Playback indexes JoinListModels by Id, so the shown items are renumbered.
                for (int i = 0; i < JoinListModels.Count; i++)
                {
                    JoinListModels[i].Id = i;
                }
                RaisePropertyChanged("PlaylistSearchString");
            }
        }

        /// <summary>
        /// Set to Playing on the player's Play event and back to Stop by selecting an item or by a
        /// handled Stop event; a Stop event only counts as the end of an item while this is
        /// Playing.
        /// </summary>
        public CustomMediaElementState customMediaElementState = CustomMediaElementState.Stop;
        /// <summary>
        /// Runs only between a Play event and the next Stop or other state, and limits how often
        /// PositionChangeAction writes CurrentDuration.
        /// </summary>
        private Stopwatch watch = new Stopwatch();
        /// <summary>
        /// Wires every command. It then subscribes to two messenger tokens that carry a position,
        /// in seconds, on the joined timeline.
        /// </summary>
        public JoinListPanelViewModel()
        {
            AddVideoCommand = new RelayCommand(AddVideoCommandExecuted);
            RemovePlaylistItemCommand = new RelayCommand<JoinListModel>(RemovePlaylistItemCommandExecuted);
            OpenCommand = new RelayCommand<JoinListModel>(OpenCommandExecuted);
            RemoveAllCommand = new RelayCommand(RemoveAllCommandExecuted);

            PlayCommand = new RelayCommand(PlayCommandExecuted);
            PauseCommand = new RelayCommand(PauseCommandExecuted);
            PreStartCommand = new RelayCommand(PreStartCommandExecuted);
            SaveJoinCommand = new RelayCommand(SaveJoinCommandExecuted);
            Messenger.Default.Register<double>(this, MessengerHelper.JoinListResetPlay, JoinListResetPlay);
            Messenger.Default.Register<double>(this, MessengerHelper.JoinListResetPause, JoinListResetPause);

        }

        /// <summary>
        /// Moves playback to a joined-timeline position in seconds and then plays. It needs at
        /// least one item. With durations 10, 20 and 30 and a value of 25: 25 is more than 10, so
        /// 15 remains; 15 fits in 20, so id is 1 and the seek goes to 15 seconds. A value of
        /// exactly 10 stays in item 0, at its end. A value past the total leaves id at 0, with what
        /// is left after every duration is subtracted.
        /// </summary>
        private async void JoinListResetPause(double value)
        {
            if (CurrentJoinListModel == null)
            {
                CurrentJoinListModel = JoinListModels[0];
            }
            int id = 0;
            TimeSpan currentTimeSpan = TimeSpan.FromSeconds(value);
            TimeSpan oneTimeSpan = TimeSpan.Zero;
            for (int i = 0; i < JoinListModels.Count; i++)
            {
                oneTimeSpan = JoinListModels[i].Duration;
                if (currentTimeSpan <= oneTimeSpan)
                {
                    id = i;
                    break;
                }
                else
                {
                    currentTimeSpan = currentTimeSpan - oneTimeSpan;
                }
            }

            // A different index closes the player and reopens through MediaElementHelper before
            // seeking. The same index only pauses in place.
            if (id != CurrentJoinListModel.Id)
            {
                await JoinMediaElement.Close();
                CurrentJoinListModel = JoinListModels[id];
                MediaElementHelper.PlayCommand(JoinMediaElement, CurrentJoinListModel.FileSource);
            }
            else
            {
                await JoinMediaElement.Pause();
            }
            await JoinMediaElement.Seek(currentTimeSpan);
            await JoinMediaElement.Play();
        }

        /// <summary>
        /// Does the same duration walk as JoinListResetPause but never changes the item. It seeks
        /// the file that is already open to the offset found. With durations 10 and 20 and a value
        /// of 25, it seeks to 15 seconds in whatever file is loaded.
        /// </summary>
        private async void JoinListResetPlay(double value)
        {
            TimeSpan currentTimeSpan = TimeSpan.FromSeconds(value);
            TimeSpan oneTimeSpan = TimeSpan.Zero;
            for (int i = 0; i < JoinListModels.Count; i++)
            {
                oneTimeSpan = JoinListModels[i].Duration;
                if (currentTimeSpan <= oneTimeSpan)
                {
                    break;
                }
                else
                {
                    currentTimeSpan = currentTimeSpan - oneTimeSpan;
                }
            }

            await JoinMediaElement.Seek(currentTimeSpan);
            await JoinMediaElement.Play();
        }

        /// <summary>
        /// Handles player state events. Play shows the pause button, blacks the background, hides
        /// the list, clears the main waiting flag and starts the stopwatch. A Stop that follows
        /// Play is handled as the end of the current item.
        /// </summary>
        internal void MediaStateChanged(object sender, MediaStateChangedEventArgs e)
        {
            if (e.MediaState == MediaPlaybackState.Play)
            {
                PlayButtonVisibility = false;
                PauseButtonVisibility = true;
                JoinMediaElement.Background = new SolidColorBrush(Colors.Black);
                IsShowControlOpen = joinListModels.Count > 0;
                IsJoinListPanelOpen = false;
                App.Locator.Main.IsWaiting = false;
                customMediaElementState = CustomMediaElementState.Playing;
                watch?.Start();
            }
            else if (e.MediaState == MediaPlaybackState.Stop)
            {
                // Joined position example: durations 10, 20 and 30, and item Id 1 stops at 20
                // seconds, so CurrentDuration becomes 30 and item 2 is selected. Selecting only
                // changes CurrentJoinListModel; this handler opens no file. After the last item,
                // CurrentDuration is set to the sum of all durations instead.
                if (customMediaElementState == CustomMediaElementState.Playing)
                {
                    customMediaElementState = CustomMediaElementState.Stop;
                    //拼接完成后时间赋值移除重复计数
                    if (JoinListModels.Count > 0)
                    {
                        TimeSpan add = JoinMediaElement.Position;
                        if (CurrentJoinListModel == null)
                        {
                            CurrentJoinListModel = JoinListModels[0];
                        }

                        for (int i = 0; i < CurrentJoinListModel.Id; i++)
                        {
                            add += JoinListModels[i].Duration;
                        }
                        CurrentDuration = add;
                        if (JoinListModels.Count > (CurrentJoinListModel.Id + 1))
                        {
                            CurrentJoinListModel = JoinListModels[CurrentJoinListModel.Id + 1];
                        }
                        else
                        {
                            TimeSpan over = TimeSpan.Zero;
                            foreach (var item in JoinListModels)
                            {
                                over += item.Duration;
                            }
                            CurrentDuration = over;
                        }
                    }
                    watch?.Stop();
                }

                PlayButtonVisibility = true;
                PauseButtonVisibility = false;
            }
            else if (e.MediaState == MediaPlaybackState.Close)
            {
                IsMediaOpen = false;
            }
            else
            {
                PlayButtonVisibility = true;
                PauseButtonVisibility = false;
                watch?.Stop();
            }
        }

        /// <summary>
        /// Closes the player, then does the remaining work on the UI thread: a white background, a
        /// Stop if the player still reports open, and the bottom control hidden. It is async void,
        /// so callers cannot wait for it.
        /// </summary>
        internal async void CloseCommandExecuted()
        {
            await JoinMediaElement.Close();
            App.Current.Dispatcher.Invoke(async () =>
            {
                await JoinMediaElement.Close();
                if (JoinMediaElement != null)
                {
                    JoinMediaElement.Background = new SolidColorBrush(Colors.White);
                    if (JoinMediaElement.IsOpen)
                    {
                        await JoinMediaElement.Stop();
                    }
                }
                IsShowControlOpen = false;
            });
        }

        /// <summary>
        /// 确认保存
        /// </summary>
        private void SaveJoinCommandExecuted()
        {
            // Joins longer than 180 seconds in total need confirmation; only a DialogResult of
            // true goes on to the save dialog.
            if (AllDuration > TimeSpan.FromSeconds(180))
            {
                // The dialog text is the localized reminder and confirmation joined by two
                // carriage returns; the last argument is passed as true here and false for the
                // damaged-file dialog.
                CustomDialog customDialog = new CustomDialog(LanguageHelper.GetValue("WaitingTimeTitle"), LanguageHelper.GetValue("WaitingTimeRemind") + "\r\r" + LanguageHelper.GetValue("ConfirmRemind"), true)
                {
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = Application.Current.MainWindow
                };
                customDialog.ShowDialog();
                if (customDialog.DialogResult != true)
                {
                    return;
                }
            }

            // SaveWindow has to be created before SaveParamInit, which writes the file name and
            // resolution into it.
            PageNavigateHelper.SaveWindow = new Format.View.SaveWindow();
            //界面参数初始化显示 弹出格式窗口前 初始化一些数据
            SaveParamInit();
            //初始化格式窗口
            Format.Controls.SaveSetting saveSetting = new Format.Controls.SaveSetting();
            //先计算大小分辨率
            int widthRate = 0;
            int heightRate = 0;
            // Rates are taken from every shown item, so the resolution offered is the largest
            // width and largest height found, taken separately.
            GetRate(ref widthRate, ref heightRate);
            //设置格式界面的大小分辨率
            saveSetting.SetRate(widthRate.ToString(), heightRate.ToString());

            // Needs at least one item. "clip.mp4" with 3 items suggests "clip_Join3"; a first
            // title with no '.' is kept whole.
            int index = JoinListModels[0].Title.LastIndexOf('.');

            string outputPath = index < 0 ? JoinListModels[0].Title : JoinListModels[0].Title.Substring(0, index);
            //设置保存界面的输入框文字
            App.Locator.JoinSave.FileName = string.Format("{0}_Join{1}", outputPath, JoinListModels.Count);
            //弹出格式框
            DialogHost.Show(saveSetting, "RootDialog", RootDialog.ClosingEventHandler);
        }

        /// <summary>
        /// 弹出格式框前 全部参数初始化（目前只有名称和分辨率格式）主要传第一个视频信息
        /// </summary>
        private void SaveParamInit()
        {
            //为了右边的列表名字能够更直观点 取第一个视频名字作为输出名字的源
            PageNavigateHelper.SaveWindow.SetFileName(JoinListModels[0].Title);

            //先计算大小分辨率
            int widthRate = 0;
            int heightRate = 0;
            GetRate(ref widthRate, ref heightRate);
            PageNavigateHelper.SaveWindow.SetRate(widthRate.ToString(), heightRate.ToString());
        }
        /// <summary>
        /// 计算所有视频最大的拼接宽高分辨率
        /// </summary>
        /// <param name="widthRate"></param>
        /// <param name="heightRate"></param>
        public void GetRate(ref int widthRate, ref int heightRate)
        {
            widthRate = 0;
            heightRate = 0;
            foreach (var item in JoinListModels)
            {
                if (!string.IsNullOrWhiteSpace(item.Rate))
                {
                    try
                    {
                        int width;
                        int height;
                        // "1920x1080" splits into "1920" and "1080". A Rate without 'x' throws
                        // when index 1 is read; the empty catch skips that item. Parts that are
                        // not numbers fail TryParse and are skipped too.
                        if (int.TryParse(item.Rate.Split('x')[0], out width) && int.TryParse(item.Rate.Split('x')[1], out height))
                        {
                            widthRate = width > widthRate ? width : widthRate;
                            heightRate = height > heightRate ? height : heightRate;
                        }
                    }
                    catch
                    { }
                }
            }
        }

        /// <summary>
        /// Selects the first shown item and opens it through MediaElementHelper; an empty list
        /// fails on index 0.
        /// </summary>
        private void PreStartCommandExecuted()
        {
            CurrentJoinListModel = JoinListModels[0];
            MediaElementHelper.PlayCommand(JoinMediaElement, CurrentJoinListModel.FileSource);
        }

        private async void PauseCommandExecuted()
        {

            await JoinMediaElement.Pause();
        }

        /// <summary>
        /// If the open file differs from the selected item's path, it reopens the first item.
        /// Otherwise it replays from zero when the media has ended or stopped. In any other case it
        /// resumes after locating CurrentDuration.
        /// </summary>
        private async void PlayCommandExecuted()
        {
            if (JoinMediaElement.IsOpen && JoinListModels.Count > 0 && JoinMediaElement.Source.OriginalString != currentJoinListModel.FileSource)
            {
                MediaElementHelper.PlayCommand(JoinMediaElement, JoinListModels[0].FileSource);
            }
            else
            {
                if (JoinMediaElement.RemainingDuration == TimeSpan.Zero || JoinMediaElement.MediaState == MediaPlaybackState.Stop)
                {
                    await JoinMediaElement.Seek(TimeSpan.Zero);
                }
                else
                {
                    // Walk example: durations 10 and 20, CurrentDuration 14 and the current Id is
                    // 1. 14 is more than 10, so 4 remains; 4 fits in 20 at index 1, which matches
                    // the current item, so it seeks to 4 seconds. If the index differs, it does
                    // not seek and simply resumes. The walk reads lists through
                    // App.Locator.JoinListPanel rather than this instance.
                    TimeSpan currentWatch = CurrentDuration;
                    TimeSpan oneTimeSpan = TimeSpan.Zero;
                    int id = App.Locator.JoinListPanel.CurrentJoinListModel.Id;
                    for (int i = 0; i < App.Locator.JoinListPanel.JoinListModels.Count; i++)
                    {
                        oneTimeSpan = App.Locator.JoinListPanel.JoinListModels[i].Duration;
                        if (currentWatch <= oneTimeSpan)
                        {
                            id = i;
                            if (App.Locator.JoinListPanel.CurrentJoinListModel.Id == id)
                            {
                                await JoinMediaElement.Seek(currentWatch);
                            }
                            break;
                        }
                        currentWatch -= oneTimeSpan;
                    }
                }
                await JoinMediaElement.Play();
            }
        }

        /// <summary>
        /// Changing the selection resets the stop state before the clicked file is opened, so its
        /// first Play event starts a fresh segment.
        /// </summary>
        private void OpenCommandExecuted(JoinListModel obj)
        {
            CurrentJoinListModel = obj;
            MediaElementHelper.PlayCommand(JoinMediaElement, obj.FileSource);
        }

        /// <summary>
        /// Empties both collections and zeroes the total before Reset closes the player and hides
        /// the bottom control.
        /// </summary>
        private void RemoveAllCommandExecuted()
        {
            JoinListModels.Clear();
            AllVideoJoinModels.Clear();

            AllDuration = TimeSpan.Zero;
            Reset();
        }

        /// <summary>
        /// Closes the player before removing the item, so the removed file is not left playing.
        /// Then Percent and Id are rebuilt over the shown list. Example: durations 10, 20 and 30
        /// (total 60); removing the 20 leaves a total of 40 and Percents of 0.25 and 0.75. An
        /// emptied list calls Reset.
        /// </summary>
        private async void RemovePlaylistItemCommandExecuted(JoinListModel model)
        {
            await JoinMediaElement.Close();
            JoinListModels.Remove(model);
            AllVideoJoinModels.Remove(model);

            AllDuration -= model.Duration;
            for (int i = 0; i < joinListModels.Count; i++)
            {
                joinListModels[i].Percent = joinListModels[i].Duration.TotalSeconds / AllDuration.TotalSeconds;
                joinListModels[i].Id = i;
            }

            IsShowControlOpen = joinListModels.Count > 0;
            if (!isShowControlOpen)
            {
                Reset();
            }
        }

        /// <summary>
        /// Lets the user pick several audio or video files. They are probed on a worker task and
        /// each clip that is accepted is added. After adding, the player opens the first new clip
        /// if it was idle.
        /// </summary>
        private void AddVideoCommandExecuted()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "视频文件|*.mp3;*.mp4;*.wma;*.aac;*.midi;*.wav;*.avi;*.mkv";
            dialog.Multiselect = true;
            if (dialog.ShowDialog() == true)
            {
                // The waiting flag stays set until a Play event, an already-open player, or an add
                // that accepts no clips clears it.
                App.Locator.Main.IsWaiting = true;
                List<JoinListModel> actualModels = new List<JoinListModel>();
                // Probing and thumbnails run off the UI thread. AddJoinVideo adds to the bound
                // collections through the Dispatcher.
                Task.Run(() =>
                {
                    List<JoinListModel> addmodels = new List<JoinListModel>();
                    for (int i = 0; i < dialog.FileNames.Length; i++)
                    {
                        // Ids start in dialog order and are replaced by list positions once all
                        // files are added; Title takes the file name without its path.
                        addmodels.Add(new JoinListModel() { Id = i, Title = dialog.SafeFileNames[i], FileSource = dialog.FileNames[i] });
                    }

                    foreach (var item in addmodels)
                    {
                        if (AddJoinVideo(item))
                        {
                            actualModels.Add(item);
                        }
                    }
                   
                    // Percent is each clip's share of AllDuration; clips of 30 and 90 seconds get
                    // 0.25 and 0.75.
                    for (int i = 0; i < JoinListModels.Count; i++)
                    {
                        JoinListModels[i].Percent = JoinListModels[i].Duration.TotalSeconds / AllDuration.TotalSeconds;
                        JoinListModels[i].Id = i;
                    }
                    IsShowControlOpen = joinListModels.Count > 0;
                    App.Current.Dispatcher.Invoke(() =>
                    {
                        if (isShowControlOpen)
                        {
                            if (JoinMediaElement.IsOpen)
                            {
                                App.Locator.Main.IsWaiting = false;
                            }
                            else
                            {
                                // When the player is idle, the first newly added slot is selected and opened.
                                // With 3 items already listed and 2 accepted, that is index 3. With
                                // an empty list before, both branches select index 0.
                                if (actualModels.Count > 0 && JoinListModels.Count > actualModels.Count)
                                {
                                    CurrentJoinListModel = JoinListModels[JoinListModels.Count - actualModels.Count];
                                }
                                else
                                {
                                    CurrentJoinListModel = JoinListModels[0];
                                }
                                MediaElementHelper.PlayCommand(JoinMediaElement, CurrentJoinListModel.FileSource);
                            }

                            IsJoinListPanelOpen = false;
                        }
                        if (actualModels.Count == 0)
                        {
                            App.Locator.Main.IsWaiting = false;
                        }
                    });

                });

            }
        }

        /// <summary>
        /// Probes the file through VideoCmdHelper.GetVideoAllDuration. Its return value becomes
        /// HasAudio, and the ref arguments bring back duration, resolution, format, codec and
        /// format rate. A zero duration counts as unreadable: a damaged-file dialog is shown on the
        /// UI thread and false is returned, so the model is never added.
        /// </summary>
        private bool AddJoinVideo(JoinListModel model)
        {
            int width = 256;
            TimeSpan time = TimeSpan.Zero;
            string rate = string.Empty;
            string other = string.Empty;
            string format = string.Empty;
            string codeStyle = string.Empty;
            string formatRate = string.Empty;
            model.HasAudio = FactoryService.Util.VideoCmdHelper.GetVideoAllDuration(model.FileSource, ref time, ref rate, ref other, ref format, ref codeStyle, ref formatRate);
            model.Format = format;
            model.Duration = time;
            model.CodeStyle = codeStyle;
            if (time == TimeSpan.Zero)
            {
                App.Current.Dispatcher.Invoke(() =>
                {
                    CustomDialog customDialog = new CustomDialog(LanguageHelper.GetValue("DamagedRemind"), LanguageHelper.GetValue("Damaged"), false)
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = Application.Current.MainWindow
                    };
                    customDialog.ShowDialog();
                });
                return false;
            }
            // The total grows only for accepted clips, so RemovePlaylistItemCommandExecuted can
            // subtract the same duration back.
            AllDuration += time;
            // Thumbnails are 256 wide and 256 * 9 / 16 = 144 high; the provider returns the image
            // path that the model binds to.
            WindowsThumbnailProvider.BitmapToBitmapImage(model.FileSource, width, width * 9 / 16, ThumbnailOptions.None, out string imagepath);
            model.ImageSource = imagepath;
            model.CreateTime = DateTime.Now;
            // Each accepted clip gets a new GUID string as CodeTitle, so two clips from the same
            // file still differ.
            model.CodeTitle = Guid.NewGuid().ToString();
            model.Rate = rate;
            model.FormatRate = formatRate;
            // Both collections are changed on the UI thread because the view binds to them, and
            // this method runs on the worker task started by AddVideoCommandExecuted.
            App.Current.Dispatcher.Invoke(() =>
            {
                // The shown list takes the model only when it passes the current search.
                if (string.IsNullOrWhiteSpace(m_PlaylistSearchString) || model.FileSource.Contains(m_PlaylistSearchString))
                {
                    JoinListModels.Add(model);
                }
                AllVideoJoinModels.Add(model);
            });
            return true;
        }


        /// <summary>
        /// Hides the bottom control first, then closes the player and restores the white background
        /// after the close completes. Callers don't wait for it.
        /// </summary>
        private async void Reset()
        {

            IsShowControlOpen = false;
            await JoinMediaElement.Close();
            JoinMediaElement.Background = new SolidColorBrush(Colors.White);
        }

        /// <summary>
        /// Turns the player position into a joined-timeline position by adding the durations of all
        /// items before the current Id. CurrentDuration is written only while the stopwatch runs,
        /// and at most once per 200 ms, because the stopwatch restarts on each write.
        /// </summary>
        internal void PositionChangeAction(object sender, PositionChangedEventArgs e)
        {
            //合并视频播放位置
            if (JoinListModels.Count > 0)
            {
                TimeSpan add = JoinMediaElement.Position;
                if (CurrentJoinListModel == null)
                {
                    CurrentJoinListModel = JoinListModels[0];
                }

                for (int i = 0; i < CurrentJoinListModel.Id; i++)
                {
                    add += JoinListModels[i].Duration;
                }
                if (watch.IsRunning && watch.ElapsedMilliseconds > 200)
                {
                    watch.Restart();
                    CurrentDuration = add;
                }
            }
        }

        /// <summary>
        /// Opens the item after the current one and then selects it. Both index expressions read
        /// the old Id, because the selection is replaced only after the second one is evaluated. On
        /// the last item it does nothing.
        /// </summary>
        internal void NextSourceAction()
        {
            if (JoinListModels.Count > (CurrentJoinListModel.Id + 1))
            {

                MediaElementHelper.PlayCommand(JoinMediaElement, JoinListModels[CurrentJoinListModel.Id + 1].FileSource);
                CurrentJoinListModel = JoinListModels[CurrentJoinListModel.Id + 1];
            }
        }
    }
}
