/*
 * Hosts a framed page with five ad panels, driven through an AdsjumboHelper whose panels are
 * referenced by index. The constructor wires the title bar events and hooks AdsActionHelper
 * callbacks so pages can open, refresh or close panels, with the work sent back to the UI thread.
 * It then queues creation of the helper. SizeChanged moves each panel to match the window size,
 * and closing the window closes the panels and ends the process.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Format.View;
using Format.Utility;
using System.Web;
using Format.Controls;
using FactoryControl;
using Format.ViewModel;
using System.IO.Pipes;
using Format.Properties;
using Adsjumbo.Core;
using GalaSoft.MvvmLight.Ioc;
using FactoryModel;
using FormatFactory.Utility;

namespace Format
{
    public partial class MainWindow : Window
    {
        private DateTime LastMouseMoveTime;
        private Point LastMousePosition;
        private DispatcherTimer MouseMoveTimer;

        public MainWindow()
        {
            InitializeComponent();
            new WindowBehaviorHelper(this);
            this.title.CloseEvent += title_CloseEvent;
            this.title.HideEvent += title_HideEvent;

            this.title.MaxEvent += title_MaxEvent;
            this.title.DoubleClickEvent += title_DoubleClickEvent;
            this.Closed += MainWindow_Closed;
            this.SizeChanged += MainWindow_SizeChanged;

            // Subscribes with +=, so each new MainWindow adds another handler. This one closes
            // every panel the helper manages.
            AdsActionHelper.AdsCloseAction += () =>
            {
                adsjumboHelper?.Close();
            };

            // Dispatcher.Invoke runs the panel work on the window's UI thread whatever thread
            // raised the action. Panels 2 and 3 change only while the frame shows a CutPage;
            // otherwise the call does nothing.
            AdsActionHelper.CutAdsjumboPanelOpenAction += (open) =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    if (this.mainFrame.Content is CutPage)
                    {
                        if (!open)
                        {
                            adsjumboHelper?.Close(2);
                            adsjumboHelper?.Close(3);
                        }
                        else
                        {
                            adsjumboHelper?.Update(2);
                            adsjumboHelper?.Update(3);
                        }
                    }
                });
            };

            // Panel 4 is opened or closed here no matter which page is shown.
            AdsActionHelper.CutAdsjumboActionMediaOpen += (open) => {
                this.Dispatcher.Invoke(() =>
                {
                    if (open)
                    {
                        adsjumboHelper?.Update(4);
                    }
                    else
                    {
                        adsjumboHelper?.Close(4);
                    }
                });
            };

            // Assigned with = rather than +=, so this replaces any earlier handler. Index 2
            // refreshes panels 2 and 3, index 1 or 3 refreshes panels 0 and 1, and any other index
            // does nothing.
            AdsActionHelper.AdsPageAction = (index) =>
            {
                if (index == 2)
                {
                    // The 200 ms wait runs on a thread-pool thread, so the caller is not blocked.
                    // The update is then sent back to the dispatcher.
                    Task.Run(() =>
                    {
                        Thread.Sleep(200);
                        this.Dispatcher.Invoke(() =>
                        {
                            adsjumboHelper?.Update(2);
                            adsjumboHelper?.Update(3);
                        });
                    });
                }
                else if(index == 3 || index == 1)
                {
                    // Nothing happens while the helper is still null, or while either side panel
                    // reports a running process.
                    if (adsjumboHelper != null && !adsjumboHelper.IsRunProcess(0) && !adsjumboHelper.IsRunProcess(1))
                    {
                        Task.Run(() =>
                        {
                            Thread.Sleep(200);
                            this.Dispatcher.Invoke(() =>
                            {
                                adsjumboHelper?.Update(0);
                                adsjumboHelper?.Update(1);
                            });
                        });
                    }
                }
            };

            // Called straight from the constructor rather than from the Loaded event. The helper
            // is created later, by the queued dispatcher callback.
            MainWindow_Loaded();
        }


        private Storyboard HideControllerAnimation
        {
            get
            {
                return FindResource("HideControlOpacity") as Storyboard;
            }
        }
        private Storyboard ShowControllerAnimation
        {
            get
            {
                return FindResource("ShowControlOpacity") as Storyboard;
            }
        }
        bool m_IsCaptureInProgress = false;
        readonly object ScreenshotSyncLock = new object();
        readonly object RecorderSyncLock = new object();
        bool IsControllerHideCompleted = false;


        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The cast applies to the difference before the division, giving the top of a 600-high
            // panel centred vertically. For example, height 800 gives (200)/2 = 100, and height
            // 500 gives -50.
            var y = (int)(ActualHeight - 600) / 2;
            if (WindowState == WindowState.Maximized)
            {
                // When maximized the left panel sits at x 0; otherwise it sits at 80, the same
                // Left it is created with.
                adsjumboHelper?.MoveAdsjumbo(0, 0, y);
            }
            else
            {
                adsjumboHelper?.MoveAdsjumbo(0, 80, y);
                
            }

            // Right panel x is width minus 170. For example, width 1200 gives 1030.
            adsjumboHelper?.MoveAdsjumbo(1, (int)ActualWidth - 170, y);

            // w leaves room for a 468-wide panel at the right edge. Width 1200 gives 732. Panel 2
            // sits at y 100 and panel 3 sits 130 above the bottom.
            int w = (int)ActualWidth - 468;
            int h = (int)ActualHeight - 130;
            adsjumboHelper?.MoveAdsjumbo(2, w, 100);
            adsjumboHelper?.MoveAdsjumbo(3, w, h);
            // Panel 4 x is (width − 314)/2 and y is height − 60. For example, 1200×800 gives (443,
            // 740).
            adsjumboHelper?.MoveAdsjumbo(4, (((int)ActualWidth - 234 - 80)/2), (int)ActualHeight - 60);
        }

        /// <summary>
        /// Environment.Exit ends the process even if foreground threads are still running after
        /// Shutdown.
        /// </summary>
        private void MainWindow_Closed(object sender, EventArgs e)
        {
            this.adsjumboHelper?.Close();
            Application.Current.Shutdown();
            Environment.Exit(0);
        }

        /// <summary>
        /// Stays null until the queued dispatcher callback runs, so every use goes through ?. to
        /// skip calls made before then.
        /// </summary>
        AdsjumboHelper adsjumboHelper;
        /// <summary>
        /// 窗口加载事件
        /// </summary>
        private void MainWindow_Loaded()
        {
            // The pool thread blocks in Invoke until the block finishes on the UI thread. Loaded
            // priority runs after queued layout and render work, so ActualWidth and ActualHeight
            // hold laid-out sizes.
            Task.Run(() =>
            {
                this.Dispatcher.Invoke(new Action(() => 
                {
                    // The order of this array sets the indices used everywhere else: 0 left, 1
                    // right, 2 and 3 video cut, 4 format conversion. Panels 2 to 4 start hidden
                    // until an action updates them.
                    adsjumboHelper = new AdsjumboHelper(60, new AdsjumboCore[] {
                    //左侧广告栏
                    new AdsjumboCore()
                    {
                        ApplicationId = "YOUR_ADSJUMBO_APPLICATION_ID",
                        Width = 160,
                        Height = 600,
                        Left = 80,
                        Top = ((int)ActualHeight - 600) / 2
                    },
                    //右侧广告栏
                    new AdsjumboCore()
                    {
                        ApplicationId = "YOUR_ADSJUMBO_APPLICATION_ID",
                        Width = 160,
                        Height = 600,
                        Left = (int)ActualWidth - 160,
                        Top = ((int)ActualHeight - 600) / 2
                    },
                    //视频剪辑广告1
                    new AdsjumboCore()
                    {
                        ApplicationId = "YOUR_ADSJUMBO_APPLICATION_ID",
                        Width = 468,
                        Height = 60,
                        Left = (int)ActualWidth - 470,
                        Top = 100,
                        IsShow = false
                    },
                     //视频剪辑广告2
                    new AdsjumboCore()
                    {
                        ApplicationId = "YOUR_ADSJUMBO_APPLICATION_ID",
                        Width = 468,
                        Height = 60,
                        Left = (int)ActualWidth - 470,
                        Top = (int)ActualHeight - 130,
                        IsShow = false

                    },
                    //视频格式转换广告
                    new AdsjumboCore()
                    {
                        ApplicationId = "YOUR_ADSJUMBO_APPLICATION_ID",
                        Width = 468,
                        Height = 60,
                        Left = ((int)ActualWidth - 234 - 80)/2,
                        Top = (int)ActualHeight - 60,
                        IsShow = false
                    } });
                }),System.Windows.Threading.DispatcherPriority.Loaded);
            });
        }


        static readonly Key[] TogglePlayPauseKeys = { Key.Play, Key.MediaPlayPause, Key.Space };

        private void title_DoubleClickEvent()
        {
            Max();
        }


        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        void title_MaxEvent()
        {
           Max();
            
        }

        /// <summary>
        /// Shared by the maximize button and a title double-click. Maximizing turns off the display
        /// timeout and hides the menu, and restoring reverses both.
        /// </summary>
        void Max()
        {
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
                FactoryService.Util.WindowStatus.EnableDisplayTimeout();
                App.Locator.Main.ShowMenu = true;
            }
            else
            {
                WindowState = WindowState.Maximized;
                FactoryService.Util.WindowStatus.DisableDisplayTimeout();
                App.Locator.Main.ShowMenu = false;
            }
        }

        void title_HideEvent()
        {
            this.WindowState = WindowState.Minimized;
        }

        void title_CloseEvent()
        {
            // Ends the process at once without closing the window, so MainWindow_Closed does not
            // run here.
            Environment.Exit(0);
        }

        /// <summary>
        /// Side menu: the home page closes all panels, then asks for the side panels (index 1).
        /// </summary>
        private void btnHome_Click(object sender, RoutedEventArgs e)
        {
            MainPage.ShowPage(PageNavigateHelper.MainPage, 1);
        }

        private void btnVideoFormat_Click(object sender, RoutedEventArgs e)
        {
            // Forwards to the handler on the shared MainPage instance so the side menu and the
            // page behave alike.
            PageNavigateHelper.MainPage.btnVideoFormat_Click(sender, e);
        }

        private void btnVideoCut_Click(object sender, RoutedEventArgs e)
        {
            PageNavigateHelper.MainPage.btnVideoCut_Click(sender, e);
        }

        /// <summary>
        /// Side menu: the "more" page shows no panels.
        /// </summary>
        private void btnMore_Click(object sender, RoutedEventArgs e)
        {
            // ?. makes this a no-op when no close action has been registered.
            AdsActionHelper.AdsCloseAction?.Invoke();
            App.Locator.Main.CurrentPage = PageNavigateHelper.MorePage;
        }

        private void CustomButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the Store review page through the ms-windows-store protocol handler. Any
                // failure, such as no handler being registered, is swallowed.
                System.Diagnostics.Process.Start("ms-windows-store://review/?ProductId=YOUR_STORE_PRODUCT_ID");
            }
            catch { }
        }

        private void waitTing_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Dims the rest of the window to 0.2 opacity while the waiting overlay is visible, and
            // restores full opacity when it hides.
            if (waitTing.Visibility == System.Windows.Visibility.Visible)
            {
                mainGrid.Opacity = 0.2;
            }
            else
            {
                mainGrid.Opacity = 1;
            }
        }
    }
}
