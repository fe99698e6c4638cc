/*
 * Drives the video conversion page: the user picks a target format, adds files, and converts them
 * into an output folder. Files from the open dialog are probed on background workers, at most
 * three at a time, for duration, estimated size and a thumbnail, and files that fail the probe are
 * dropped after a warning. Conversion runs either for one item or for every item not yet
 * converted, again three at a time, with progress marshalled back to the UI thread. Two Messenger
 * tokens carry a bool that switches each item's CanFormat flag, which locks single-item conversion
 * while any conversion runs.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Security.AccessControl;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.Win32;
using Format.View;
using FactoryModel.Model;
using FactoryService.Util;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using FormatFactory.Utility;

namespace Format.ViewModel
{
    public class VideoFormatViewModel : ViewModelBase
    {
        /// <summary>
        /// Target format chosen through StyleCommand; while it is None, opening files is refused.
        /// </summary>
        private FormatEnum formatEnumType;
        private ObservableCollection<VideoFormatModel> videoFormats;
        /// <summary>
        /// Mirrors whether VideoFormats holds any item; kept in step by the collection's change
        /// handler.
        /// </summary>
        private bool canStart;
        /// <summary>
        /// Output folder; a blank value makes FilePath return the default directory instead.
        /// </summary>
        private string filePath;
        private double columnWidth =150d;


        public FormatEnum FormatEnumType
        {
            get => formatEnumType;
            set
            {
                Set(() => this.FormatEnumType, ref this.formatEnumType, value);
            }
        }

        public VideoFormatViewModel()
        {
            StyleCommand = new RelayCommand<string>(StyleCommandExecuted, false);
            OutPutFolderCommand = new RelayCommand(OutPutFolderCommandExecuted, false);
            StartFormatCommand = new RelayCommand(StartFormatCommandExecuted, false);
            ClearCommand = new RelayCommand(ClearCommandExecuted, false);
            DeleteItemCommand = new RelayCommand<VideoFormatModel>(DeleteItemCommandExecuted, false);
            OpenCommand = new RelayCommand<VideoFormatModel>(OpenCommandExecuted, false);
            OpenFolderCommand = new RelayCommand<VideoFormatModel>(OpenFolderCommandExecuted, false);
            OpenOriginFileCommand = new RelayCommand<VideoFormatModel>(OpenOriginFileCommandExecuted, false);
            FormatCommand = new RelayCommand<VideoFormatModel>(FormatCommandExecuted, false);
            // Both tokens feed the same handler; the bool sent with the message, not the token,
            // decides the new CanFormat value.
            Messenger.Default.Register<bool>(this, MessengerHelper.NoCanFormatModelToken, SetCanFormat);
            Messenger.Default.Register<bool>(this, MessengerHelper.CanFormatModelToken, SetCanFormat);
        }

        /// <summary>
        /// While a conversion runs no item may start another; the messages may come from a worker.
        /// </summary>
        private void SetCanFormat(bool canFormat)
        {
            // Invoke waits until every item is updated, so a sender on a worker continues only
            // after the flags are set.
            Application.Current.Dispatcher.Invoke(() =>
            {
                foreach (var item in VideoFormats)
                {
                    item.CanFormat = canFormat;
                }
            });
        }

        private void StyleCommandExecuted(string type)
        {
            FormatEnumType = type.GetFormatEnum();
        }
       

        /// <summary>
        /// Converts one item on a pool thread. The item is disabled and every item loses CanFormat
        /// for the duration; afterwards the item is enabled again and CanFormat is restored for all
        /// items.
        /// </summary>
        private void FormatCommandExecuted(VideoFormatModel obj)
        {
            obj.Enable = false;
            Messenger.Default.Send<bool>(false, MessengerHelper.NoCanFormatModelToken);
            Task.Run(() =>
            {
                ProcessVideo(obj);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    obj.Enable = true;
                });
                // Sent from the worker thread; SetCanFormat moves the update onto the dispatcher.
                Messenger.Default.Send<bool>(true, MessengerHelper.CanFormatModelToken);
            });
        }

        private void OpenOriginFileCommandExecuted(VideoFormatModel obj)
        {
            // explorer with /select opens the containing folder with the file highlighted; the
            // path is wrapped in quotes so that spaces in it survive.
            Process process = new Process()
            {
                StartInfo =
                {
                    FileName = "explorer",
                    Arguments = "/select,\"" + obj.VideoSource + "\""
                }
            };
            process.Start();
            // Dispose frees only this Process object; the explorer window it started stays open.
            process.Dispose();
        }

        /// <summary>
        /// Works like the origin-file command but selects the converted output, so it relies on
        /// SavedFileSource, which ProcessVideo fills in.
        /// </summary>
        private void OpenFolderCommandExecuted(VideoFormatModel obj)
        {
            Process process = new Process()
            {
                StartInfo =
                { 
                    FileName = "explorer",
                    Arguments = "/select,\"" + obj.SavedFileSource + "\""
                }
            };
            process.Start();
            process.Dispose();
        }

        private void OpenCommandExecuted(VideoFormatModel model)
        {
            // Each call opens a new non-modal player window for the source file.
            var window = new VideoPlayWindow(model.VideoSource);
            window.Show();
        }

        private void DeleteItemCommandExecuted(VideoFormatModel model)
        {
            // Any removal fires CollectionChanged, which recomputes CanStart.
            VideoFormats.Remove(model);
        }

        private void ClearCommandExecuted()
        {
            VideoFormats.Clear();
        }
        /// <summary>
        /// 开始视频格式转换
        /// </summary>
        private void StartFormatCommandExecuted()
        {
            Messenger.Default.Send<bool>(false, MessengerHelper.NoCanFormatModelToken);
            // Only items not yet converted are taken, so a second run skips finished ones; the
            // list is a copy, so later edits of VideoFormats do not change this run.
            List<VideoFormatModel> formats = VideoFormats.Where(v => !v.IsFormatted).ToList();

            // The queue is shared by the workers; TryDequeue hands each item to exactly one of
            // them.
            var queue = new ConcurrentQueue<VideoFormatModel>(formats);
            // Items are locked on the UI thread before work starts; ProcessVideo re-enables each
            // one on completion, and the final CanFormat message restores that flag.
            foreach (var item in formats)
            {
                item.Enable = false;
                item.CanFormat = false;
            }
            Task.Run(
                () =>
                {
                    // Pool of three slots: each task takes at most one item and then ends, and the
                    // loop below refills any finished slot with a new task. For 5 items, the slots
                    // take items 1 to 3, the first two refills take items 4 and 5, and later
                    // refills find the queue empty and end at once.
                    int concurrentCount = 3;
                    int count = formats.Count;
                    // Signalled once per processed item and reaches zero when every conversion is
                    // done. With no items it starts at zero and is already set, so the do-while
                    // body runs once and then exits.
                    CountdownEvent countdownEvent = new CountdownEvent(count);
                    Task[] tasks = new Task[concurrentCount];
                    for (int i = 0; i < concurrentCount; i++)
                    {
                        tasks[i] = Task.Factory.StartNew(() =>
                        {
                            if (!queue.IsEmpty)
                            {
                                if (queue.TryDequeue(out VideoFormatModel result))
                                {
                                    ProcessVideo(result);
                                    countdownEvent.Signal();
                                }
                            }
                        });
                    }
                   
                    do
                    {
                        // WaitAny returns the index of a finished slot, which is then replaced in
                        // place.
                        int index = Task.WaitAny(tasks);
                        tasks[index] = Task.Factory.StartNew(() =>
                        {
                             if (!queue.IsEmpty)
                            {
                                if (queue.TryDequeue(out VideoFormatModel result))
                                {
                                    ProcessVideo(result);
                                    countdownEvent.Signal();
                                }
                            }
                        });
                        // Once the queue is empty, refills end at once; the 100 ms pause keeps the
                        // loop from spinning while the last items are still converting.
                        Thread.Sleep(100);
                    }
                    while (!countdownEvent.Wait(0));
                    // Sent only after every queued item is done; it re-enables single-item
                    // conversion on all items.
                    Messenger.Default.Send<bool>(true, MessengerHelper.CanFormatModelToken);
                }
                );
        }
        /// <summary>
        /// 处理视频格式转换
        /// </summary>
        private void ProcessVideo(VideoFormatModel format)
        {
            // Runs on a worker. The localized status text is read once and reused as the prefix of
            // every progress line.
            var processing = LanguageHelper.GetValue("Processing");
            Application.Current.Dispatcher.Invoke(() =>
            {
                format.CurrentStatus = processing;
            });
            string outFilePath = string.Empty;
            double progress = 0.5;
            // The callback receives the elapsed conversion time, and progress is that time as a
            // percentage of the probed duration. For example, 30 s of a 120 s video gives 30 / 120
            // * 100 = 25, shown as the status text followed by two spaces and "25.00%".
            CmdVideoFormatHelper runProcess = new CmdVideoFormatHelper(format,
                (time) =>
                {
                    // A zero time is skipped, leaving the shown progress unchanged.
                    if (time != TimeSpan.Zero)
                    {
                        progress = time.TotalSeconds / format.Duration.TotalSeconds*100;
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            format.Progress = progress;
                            format.CurrentStatus = processing+"  "+progress.ToString("0.00") + "%";
                        });
                    }
                });
            // Blocks until the helper returns; the output path it reports becomes SavedFileSource.
            runProcess.RunVideoFormat(FilePath, out outFilePath);
            // Each item is marked finished and selected after the helper returns, including in a
            // single-item run, where the caller also re-enables it.
            Application.Current.Dispatcher.Invoke(() =>
            {
                format.Enable = true;
                format.Progress = 100;
                format.CurrentStatus = LanguageHelper.GetValue("Completed"); 
                format.IsFormatted = true;
                format.SavedFileSource = outFilePath;
                format.IsSelected = true;
            });
        }

        private void OutPutFolderCommandExecuted()
        {
            // Folder picker from the Windows API Code Pack; cancelling keeps the current path.
            CommonOpenFileDialog dialog = new CommonOpenFileDialog();
            dialog.IsFolderPicker = true;
            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                FilePath = dialog.FileName;
            }
        }
        /// <summary>
        /// 打开视频
        /// </summary>
        public RelayCommand OpenVideoCommand => new RelayCommand(OpenVideoCommandExecuted,false);
        public RelayCommand<string> StyleCommand { get; private set; }
        /// <summary>
        /// 视频格式转换选择路径
        /// </summary>
        public RelayCommand OutPutFolderCommand { get; private set; }
        /// <summary>
        /// 开始视频格式转换
        /// </summary>
        public RelayCommand StartFormatCommand { get; private set; }
        /// <summary>
        /// 清除所有的视频
        /// </summary>
        public RelayCommand ClearCommand { get; private set; }
        /// <summary>
        /// 打开视频
        /// </summary>
        public RelayCommand<VideoFormatModel> OpenCommand { get; set; }
        /// <summary>
        /// 打开视频路径
        /// </summary>
        public RelayCommand<VideoFormatModel> OpenFolderCommand { get; set; }
        /// <summary>
        /// 删除单个视频项
        /// </summary>
        public RelayCommand<VideoFormatModel> DeleteItemCommand { get; private set; }

        /// <summary>
        /// 打开原视频路径
        /// </summary>
        public RelayCommand<VideoFormatModel> OpenOriginFileCommand { get; private set; }
        /// <summary>
        /// 执行单个视频的转换
        /// </summary>
        public RelayCommand<VideoFormatModel> FormatCommand { get; private set; }

        /// <summary>
        /// 视频信息的数据
        /// </summary>
        public ObservableCollection<VideoFormatModel> VideoFormats
        {
            get
            {
                // Only the collection created here is hooked to the change handler that drives
                // CanStart.
                if (videoFormats == null)
                {
                    videoFormats = new ObservableCollection<VideoFormatModel>();
                    videoFormats.CollectionChanged += VideoFormats_CollectionChanged;
                }
                return videoFormats;
            }
            set
            {
                Set(() => this.VideoFormats, ref this.videoFormats, value);
            }
        }

        private void VideoFormats_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var v = (ObservableCollection<VideoFormatModel>)sender;
            // Any add, remove or clear recomputes CanStart, so Start is offered exactly while this
            // list is non-empty.
            CanStart = v.Count > 0;
        }

        /// <summary>
        /// 是否可以开始视频格式转换
        /// </summary>
        public bool CanStart
        {
            get => canStart;
            set
            {
                Set(() => this.CanStart, ref this.canStart, value);
            }
        }
        /// <summary>
        /// 视频格式转换路径
        /// </summary>
        public string FilePath
        {
            get
            {
                // A blank value falls back to the default conversion folder, so assigning an empty
                // string restores the default on the next read.
                if (string.IsNullOrWhiteSpace(filePath))
                {
                    filePath = FactoryService.Util.ValueBase.FormatVideoDirectory;
                }
                return filePath;
            }
            set
            {
                filePath = value;
                RaisePropertyChanged("FilePath");
            }
        }
        public double ColumnWidth { get => columnWidth;
            set
            {
                Set(() => this.ColumnWidth, ref this.columnWidth, value);
            } }

        private void OpenVideoCommandExecuted()
        {
            // Without a chosen target format a default dialog is shown and no files are opened.
            if (formatEnumType == FormatEnum.None)
            {
                var customDialog = new CustomDialog()
                {
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Owner = Application.Current.MainWindow
                };
                customDialog.ShowDialog();
                return;
            }
           
            OpenFileDialog dialog = new OpenFileDialog();
            // The filter depends on the target: AVI accepts only .avi inputs, GIF also accepts
            // .gif inputs, and other targets accept the common video types.
            if (formatEnumType == FormatEnum.Avi)
            {
                dialog.Filter = "视频文件|*.avi";
            }
            else if (formatEnumType == FormatEnum.GIF)
            {
                dialog.Filter = "视频文件|*.gif;*.mp4;*.avi;*.mkv;*.webm;*.flv;*.mov";
            }
            else
            {
                dialog.Filter = "视频文件|*.mp4;*.avi;*.mkv;*.webm;*.flv;*.mov";
            }
            dialog.Multiselect = true;
            if (dialog.ShowDialog() == true)
            {
                App.Locator.Main.IsWaiting = true;
                // Built and trimmed on the worker; files that fail the probe are removed under a
                // lock.
                List<VideoFormatModel> models = new List<VideoFormatModel>();
                Task.Run(() =>
                {
                    // Ids restart at 0 for each selection, since they are the index within it.
                    for (int i = 0; i < dialog.FileNames.Length; i++)
                    {
                        models.Add(new VideoFormatModel()
                        {
                            Id = i,
                            Title = dialog.SafeFileNames[i],
                            VideoSource = dialog.FileNames[i],
                            FormatEnum = formatEnumType,
                            CurrentStatus = LanguageHelper.GetValue("Waiting")
                        });
                    }
                    var queue = new ConcurrentQueue<VideoFormatModel>(models);
                    int concurrentCount = 3;
                    // Equal to models.Count, so the countdown reaches zero once every selected
                    // file has been probed, whether it was accepted or not.
                    int count = dialog.FileNames.Length;
                    CountdownEvent countdownEvent = new CountdownEvent(count);
                    
                    Task[] tasks = new Task[concurrentCount];
                    // The same three-slot pool as the conversion run, here running AddFormatVideo
                    // so that up to three files are probed at once.
                    for (int i = 0; i < concurrentCount; i++)
                    {
                        tasks[i] = Task.Factory.StartNew(() =>
                        {
                            if (!queue.IsEmpty)
                            {
                                if (queue.TryDequeue(out VideoFormatModel result))
                                {
                                    // Damaged files are dropped from models; up to three workers
                                    // do this at once, so it is done under a lock.
                                    if (!AddFormatVideo(result))
                                    {
                                        lock (models)
                                        {
                                            models.Remove(result);
                                        }
                                    }
                                    countdownEvent.Signal();
                                }
                            }
                        });
                    }
                    do
                    {
                        int index = Task.WaitAny(tasks);
                        tasks[index] = Task.Factory.StartNew(() =>
                        {
                            if (!queue.IsEmpty)
                            {
                                if (queue.TryDequeue(out VideoFormatModel result))
                                {

                                    if (!AddFormatVideo(result))
                                    {
                                        lock (models)
                                        {
                                            models.Remove(result);
                                        }
                                    }
                                    countdownEvent.Signal();
                                }
                            }
                        });
                        // The pause keeps the refill loop from spinning once the queue is empty
                        // but probes are still running.
                        Thread.Sleep(100);
                    }
                    while (!countdownEvent.Wait(0));
                    // The overlay goes whether or not any file was accepted.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        App.Locator.Main.IsWaiting = false;
                    });
                });
            }
        }
        /// <summary>
        /// 添加视频信息
        /// </summary>
        private bool AddFormatVideo(VideoFormatModel model)
        {
            // Called from up to three workers at once. A zero probed duration marks the file as
            // damaged: a modal warning is shown and false is returned so that the caller drops it.
            // Accepted files get a 256 by 144 thumbnail and their rate.
            int width = 256;

            TimeSpan duration = TimeSpan.Zero;
            string rate = string.Empty;
            string bitrate = string.Empty;
            VideoCmdHelper.GetVideoDuration(model.VideoSource, out duration, out rate, out bitrate);
            model.Duration = duration;
            if (duration == TimeSpan.Zero)
            {
                // Invoke blocks this worker until the dialog is closed.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var customDialog = new CustomDialog(LanguageHelper.GetValue("DamagedRemind"), LanguageHelper.GetValue("Damaged"))
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = Application.Current.MainWindow
                    };
                    customDialog.ShowDialog();
                });
                return false;
            }

            // The bitrate string times the duration in seconds, divided by 8, gives the value
            // shown in BitRate. For example, 800 over 60 s gives 6000, which is above 1000, so
            // 6000 / 1024 gives "5.86M"; 100 over 60 s gives 750 and "750.00k". An empty or
            // unparsable bitrate leaves BitRate unset.
            if (!string.IsNullOrWhiteSpace(bitrate))
            {
                if (double.TryParse(bitrate, out double result))
                {
                    result= (result * duration.TotalSeconds) / 8;
                    if (result > 1000)
                    {
                        var sizeM = (result / 1024);
                        model.BitRate = sizeM.ToString("0.00") + "M";
                    }
                    else
                    {
                        model.BitRate = result.ToString("0.00") + "k";
                    }
                }
            }
            string source;
            WindowsThumbnailProvider.BitmapToBitmapImage(model.VideoSource, width, width * 9 / 16, ThumbnailOptions.None, out source);
            model.ImageSource = source;
            model.Rate = rate;
            // The add goes through the dispatcher because the collection is bound to the UI and
            // its change event updates CanStart.
            Application.Current.Dispatcher.Invoke(() =>
            {
                VideoFormats.Add(model);
            });
            return true;
        }
    }
}
