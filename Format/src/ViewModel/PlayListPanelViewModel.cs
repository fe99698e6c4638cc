/*
 * Keeps the video player's playlist as two lists of VideoCutModel: every accepted file, and the
 * subset shown in the view that passes a search filter. Adding files opens a multi-select dialog
 * and probes each file on a worker thread for its duration and a thumbnail. Accepted files are
 * appended to both lists on the UI thread, and once the batch is done playback starts if the media
 * element is not already open. Opening, removing and clearing items drive the shared MediaElement
 * and the controller panel's IsMediaOpen flag through App.Locator. The shown list is rebuilt from
 * the full list whenever PlaylistSearchString changes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Media;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Format.View;
using FactoryModel.Model;
using FactoryService.Util;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using Unosquare.FFME;
 

namespace Format.ViewModel
{
    public class PlayListPanelViewModel : ViewModelBase
    {
        /// <summary>
        /// The item last chosen for playback; removal compares against it by reference.
        /// </summary>
        private VideoCutModel currentVideoCutModel;
        /// <summary>
        /// Items shown in the view, always drawn from allVideoCutModels through the search filter.
        /// </summary>
        private ObservableCollection<VideoCutModel> videoCutModels;
        /// <summary>
        /// Every accepted item, unfiltered; created lazily by its property and set back to null
        /// once the last item is removed.
        /// </summary>
        private ObservableCollection<VideoCutModel> allVideoCutModels;
        private bool m_IsInOpenMode;
        private string openMediaSource;
        private string m_PlaylistSearchString;
        private MediaElement m_MediaElement;


        public PlayListPanelViewModel()
        {
            RemovePlaylistItemCommand = new RelayCommand<VideoCutModel>(RemoveVideoCutModelCommandExecuted, false);
            OpenCommand = new RelayCommand<VideoCutModel>(OpenCommandExecuted, false);
            AddVideoCommand = new RelayCommand(AddVideoCommandExecuted, false);
            RemoveAllCommand = new RelayCommand(RemoveAllCommandExecuted, false);
        }

        /// <summary>
        /// Awaits closing the player first, then marks media closed on the controller panel,
        /// empties both lists and paints the player background white.
        /// </summary>
        private async void RemoveAllCommandExecuted()
        {
            await MediaElement.Close();
            App.Locator.ControllerPanel.IsMediaOpen = false;
            AllVideoCutModels.Clear();
            VideoCutModels.Clear();
            MediaElement.Background = new SolidColorBrush(Colors.White);
        }

        private void AddVideoCommandExecuted()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Multiselect = true;
            dialog.Filter = "视频文件|*.mp4;*.avi;*.mkv;*.webm;*.flv;*.mov";
            // A cancelled dialog does nothing; otherwise the busy overlay is raised before the
            // background work starts.
            if (dialog.ShowDialog() == true)
            {
                App.Locator.Main.IsWaiting = true;
                // Filled on the worker and read in the continuation, which only runs after the
                // worker task has ended, so the two never touch it at the same time.
                List<VideoCutModel> actualModels = new List<VideoCutModel>();
                Task.Run(() =>
                {
                    List<VideoCutModel> models = new List<VideoCutModel>();
                    // Ids are the index within this selection, so they restart at 0 for every
                    // batch.
                    for (int i = 0; i < dialog.FileNames.Length; i++)
                    {
                        models.Add(new VideoCutModel()
                        {
                            Id = i,
                            Title = dialog.SafeFileNames[i],
                            MediaSource = dialog.FileNames[i],
                        });
                    }
                    foreach (var m in models)
                    {
                        // AddCutVideo blocks on probing and may show a modal dialog for a damaged
                        // file, so files are checked one after another in selection order.
                        if (AddCutVideo(m))
                        {
                            actualModels.Add(m);
                        }
                    }
                }).ContinueWith((t) =>
                {
                    // The continuation runs on a pool thread whether or not the worker faulted, so
                    // the UI work is sent to the dispatcher.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var mediaelement = App.Locator.PlayListPanel.MediaElement;

                        // With the element already open, or with nothing in the playlist, playback
                        // is left as it is and only the overlay is cleared.
                        if (!mediaelement.IsOpen && AllVideoCutModels.Count > 0)
                        {
                            // This starts playback at the first accepted file of this batch. For
                            // example, with 2 existing items and 3 new files accepted, the count is
                            // 5 and index 5 - 3 = 2 is the first new item.
                            if (actualModels.Count > 0 && AllVideoCutModels.Count > actualModels.Count)
                            {
                                CurrentVideoCutModel = AllVideoCutModels[AllVideoCutModels.Count - actualModels.Count];
                            }
                            else
                            {
                                // Reached when no file of this batch was accepted or the playlist
                                // holds only this batch; for example, an empty playlist plus 3
                                // accepted files gives 3 > 3 false, and index 0 is then the first
                                // new file anyway.
                                CurrentVideoCutModel = AllVideoCutModels[0];
                            }
                            Format.Utility.MediaElementHelper.PlayCommand(mediaelement, CurrentVideoCutModel.MediaSource);
                            // When newly accepted files start playing, the overlay is left raised
                            // here; it is cleared only if nothing new was accepted.
                            if (actualModels.Count == 0)
                            {
                                App.Locator.Main.IsWaiting = false;
                            }
                        }
                        else
                        {
                            App.Locator.Main.IsWaiting = false;
                        }
                        
                    });
                });
            }
        }

        /// <summary>
        /// Runs on the worker thread. A zero probed duration counts as a damaged file: a modal
        /// warning is shown and false is returned. Otherwise the duration and a 256 by 144
        /// thumbnail (256 * 9 / 16 = 144) are stored on the model before it is appended.
        /// </summary>
        private bool AddCutVideo(VideoCutModel model)
        {
            int width = 256;

            TimeSpan duration = TimeSpan.Zero;
            string rate = string.Empty;
            string bitrate = string.Empty;
            VideoCmdHelper.GetVideoDuration(model.MediaSource, out duration, out rate, out bitrate);

            if (duration == TimeSpan.Zero)
            {
                // Invoke blocks the worker until the dialog is closed, so the next file is probed
                // only after the user has answered.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    var customDialog = new CustomDialog(FormatFactory.Utility.LanguageHelper.GetValue("DamagedRemind"), FormatFactory.Utility.LanguageHelper.GetValue("Damaged"))
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = Application.Current.MainWindow
                    };
                    customDialog.ShowDialog();
                });
                return false;
            }
            model.Duration = duration;
            string source;
            WindowsThumbnailProvider.BitmapToBitmapImage(model.MediaSource, width, width * 9 / 16, ThumbnailOptions.None, out source);
            model.ImageSource = source;
            // Both collections are bound to the UI, so they are changed only on the dispatcher
            // thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                AllVideoCutModels.Add(model);
                // The shown list takes the model only when it passes the current search.
                if (string.IsNullOrWhiteSpace(m_PlaylistSearchString) || model.MediaSource.Contains(m_PlaylistSearchString))
                {
                    VideoCutModels.Add(model);
                }
            });
            return true;
        }

        private async void OpenCommandExecuted(VideoCutModel obj)
        {
            // Marks the item current and hands its path to the shared play helper; nothing in this
            // method is awaited.
            CurrentVideoCutModel = obj;
            Format.Utility.MediaElementHelper.PlayCommand(App.Locator.PlayListPanel.MediaElement, obj.MediaSource);
        }

        private async void RemoveVideoCutModelCommandExecuted(VideoCutModel obj)
        {
            if (obj == CurrentVideoCutModel )
            {
                await MediaElement.Close();
                App.Locator.ControllerPanel.IsMediaOpen = false;
            }
            else
            {
                // The count is read before the Remove below, so more than one item here means at
                // least one will remain afterwards.
                App.Locator.ControllerPanel.IsMediaOpen = (AllVideoCutModels.Count > 1) && this.MediaElement.IsOpen;
            }
            // Removing from both lists keeps the shown list a subset of the full one; removing an
            // item that is not in a list leaves that list unchanged.
            AllVideoCutModels.Remove(obj);
            VideoCutModels.Remove(obj);
            if (AllVideoCutModels.Count > 0)
            {
                // When the current item is removed, the first remaining item becomes current.
                if (obj == CurrentVideoCutModel)
                {
                    CurrentVideoCutModel=AllVideoCutModels[0];
                }
            }
            else
            {
                // The empty collection is dropped and the lazy getter hands out a fresh one on the
                // next read; the shown list keeps its own instance.
                this.AllVideoCutModels = null;
                MediaElement.Background = new SolidColorBrush(Colors.White);
            }
        }

        public bool IsInOpenMode
        {
            get
            {
                return m_IsInOpenMode;
            }
            set
            {
                m_IsInOpenMode = value;
                RaisePropertyChanged("IsInOpenMode");
            }
        }
        public string OpenMediaSource
        {
            get
            {
                return openMediaSource;
            }

            set
            {
                openMediaSource = value;
                RaisePropertyChanged("OpenMediaSource");
            }
        }

        /// <summary>
        /// Setting the string replaces the shown collection instead of editing it. A non-blank
        /// value keeps items whose full path contains it, compared ordinally and case-sensitively;
        /// a blank or null value shows all items. For example, "clip" matches C:\v\clip1.mp4 but
        /// not C:\v\Clip2.mp4.
        /// </summary>
        public string PlaylistSearchString
        {
            get
            {
                return m_PlaylistSearchString;
            }
            set
            {
                m_PlaylistSearchString = value;
                if (!string.IsNullOrWhiteSpace(m_PlaylistSearchString))
                {
                    VideoCutModels = new ObservableCollection<VideoCutModel>(AllVideoCutModels.Where(c=>c.MediaSource.Contains(m_PlaylistSearchString)));
                }
                else
                {
                    VideoCutModels = new ObservableCollection<VideoCutModel>(AllVideoCutModels);
                }
                RaisePropertyChanged("PlaylistSearchString");
            }
        }
        
        /// <summary>
        /// The commands here dereference this element, so it must be assigned before any of them
        /// runs.
        /// </summary>
        public MediaElement MediaElement { get=>m_MediaElement;
            set
            {
                this.m_MediaElement = value;RaisePropertyChanged("MediaElement");
            }
        }

        public RelayCommand<VideoCutModel> OpenCommand { get; private set; }
        public RelayCommand<VideoCutModel> RemovePlaylistItemCommand { get; private set; }
        public RelayCommand AddVideoCommand { get; private set; }
        public RelayCommand RemoveAllCommand { get; private set; }

        public VideoCutModel CurrentVideoCutModel
        {
            get => currentVideoCutModel;
            set
            {
                currentVideoCutModel = value;
                RaisePropertyChanged("CurrentVideoCutModel");
            }
        }
        /// <summary>
        /// Created on first read so bindings never see null; the setter raises a change only when a
        /// different instance is assigned.
        /// </summary>
        public ObservableCollection<VideoCutModel> VideoCutModels
        {
            get
            {
                if(videoCutModels == null)
                {
                    videoCutModels = new ObservableCollection<VideoCutModel>();
                }
                return videoCutModels;
            }
            set
            {
                Set(() => this.VideoCutModels, ref this.videoCutModels, value);
            }
        }

        /// <summary>
        /// Private, yet its setter raises PropertyChanged like a public property; the lazy getter
        /// means the null assigned on removing the last item is never seen by callers.
        /// </summary>
        private ObservableCollection<VideoCutModel> AllVideoCutModels
        {
            get
            {
                if (allVideoCutModels == null)
                {
                    allVideoCutModels = new ObservableCollection<VideoCutModel>();
                }
                return allVideoCutModels;
            }
            set
            {
                Set(() => this.AllVideoCutModels, ref this.allVideoCutModels, value);
            }
        }
    }
}
