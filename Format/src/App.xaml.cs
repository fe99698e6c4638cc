/*
 * Runs startup and shutdown of the WPF application. Startup registers reporting for exceptions
 * from the UI dispatcher, unobserved tasks and the app domain. It then loads shared data,
 * configures FFmpeg, shows the main window, loads FFmpeg in the background and builds the tray
 * menu from commands on the locator. Exit empties three working image folders and ends the
 * process. SingleInstanceManager hosts App so a second launch brings the existing window forward
 * instead of starting another copy.
 */
using Format.ViewModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using FormatFactory.Utility;
using System.Text;
using Unosquare.FFME;
using System;
using GalaSoft.MvvmLight.Messaging;


namespace Format
{
    public partial class App : Application
    {
        /// <summary>
        /// Gets the current <see cref="ViewModelLocator"/> instance
        /// in use by the <see cref="App"/>.
        /// </summary>
        public static ViewModelLocator Locator
        {
            get
            {
                // The as cast yields null if the Locator resource is missing or of another type,
                // so callers such as TaskbarIconInit would then fail on member access.
                return Current.Resources["Locator"] as ViewModelLocator;
            }
        }

        /// <summary>
        /// Checks if the current <see cref="App"/> instance is
        /// running inside Blend.
        /// </summary>
        public static bool IsInDesignMode
        {
            get
            {
                // When the running Application is not this App class, as under a designer host,
                // design mode is assumed without reading the property.
                if (!(Current is App))
                    return true;

                return (bool)DesignerProperties.IsInDesignModeProperty
                    .GetMetadata(typeof(DependencyObject)).DefaultValue;
            }
        }
        public readonly static FactoryService.Util.WindowStatus	PreviousWindowStatus = new FactoryService.Util.WindowStatus();
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

            FactoryService.Util.ValueBase.LoadData();

            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            // Path.Combine with one argument returns the base directory itself, so the FFmpeg
            // libraries are looked for next to the executable.
            Unosquare.FFME.Library.FFmpegDirectory = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory);
            Unosquare.FFME.Library.FFmpegLoadModeFlags = FFmpeg.AutoGen.FFmpegLoadMode.FullFeatures;



            // Multi-threaded video rendering is off whenever a debugger is attached, and on
            // otherwise.
            Unosquare.FFME.Library.EnableWpfMultiThreadedVideo = !System.Diagnostics.Debugger.IsAttached;


            // Start the UI
            Current.MainWindow = new MainWindow();
            Current.MainWindow.Show();


            LanguageHelper.LoadLanguage();
            try
            {
                // The load runs on a pool thread and is not awaited, so the window is already
                // shown while it loads. Load errors are swallowed inside the task. The outer try
                // only covers starting the task and the analytics calls.
                System.Threading.Tasks.Task.Run(async () => {
                    try
                    {
                       await Unosquare.FFME.Library.LoadFFmpegAsync();
                    }
                    catch
                    {

                    }
               });
               

                GoogleAnalysis.Shared.AnalysisServices.Init("格式工厂", "3.0.2", GoogleAnalysis.Shared.DataServicesPlatform._360);
                GoogleAnalysis.Shared.AnalysisServices.Start();
            }
            catch { }


            // Runs after LoadLanguage, so the tooltip and menu labels are looked up once the
            // language is loaded.
            TaskbarIconInit();

        }
        public static Hardcodet.Wpf.TaskbarNotification.TaskbarIcon  Taskbar;
        public static  bool IsNewOpenVideo = false;
        /// <summary>
        /// 设置托盘图标相关
        /// </summary>
        public void TaskbarIconInit()
        {
            // FindResource throws if no resource named Taskbar exists; the static Taskbar field
            // stays null until this line runs.
            Taskbar = (Hardcodet.Wpf.TaskbarNotification.TaskbarIcon)this.FindResource("Taskbar");

            Taskbar.ToolTipText = FormatFactory.Utility.LanguageHelper.GetValue("WindowTitle");

            // Each menu item gets only a localized header and a command from Locator.TaskbarIcon,
            // so showing, hiding and exiting are decided by those commands.
            ContextMenu contextMenu = new ContextMenu();
            MenuItem showItem = new MenuItem();
            showItem.Header = LanguageHelper.GetValue("ShowWindow");
            showItem.Command = Locator.TaskbarIcon.ShowWindowCommand;

            contextMenu.Items.Add(showItem);

            MenuItem hideItem = new MenuItem();
            hideItem.Header = LanguageHelper.GetValue("HideWindow");
            hideItem.Command = Locator.TaskbarIcon.HideWindowCommand;
            contextMenu.Items.Add(hideItem);

            MenuItem applicationItem = new MenuItem();
            applicationItem.Header = LanguageHelper.GetValue("ExitApplication");
            applicationItem.Command = Locator.TaskbarIcon.ExitApplicationCommand;
            contextMenu.Items.Add(applicationItem);
            Taskbar.ContextMenu = contextMenu;
        }
        public App()
        {
            InitializeComponent();
            this.Exit += Application_Exit;
        }
        /// <summary>
        /// 退出执行
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e)
        {

            try
            {
                // One try covers all three folders, so an exception from one Clear, such as a
                // missing folder, skips the folders after it.
                Clear(FactoryService.Util.ValueBase.CutImageDirectory);
                Clear(FactoryService.Util.ValueBase.FormatImageDirectory);
                Clear(FactoryService.Util.ValueBase.JoinImageDirectory);
            }
            catch { }

            // Ends the process with exit code 0 after cleanup, whatever exit code the Exit event
            // carried.
            System.Environment.Exit(0);

        }

        /// <summary>
        /// 清除文件
        /// </summary>
        private void Clear(string Folder)
        {
            System.IO.DirectoryInfo TheFolder = new System.IO.DirectoryInfo(Folder);

            // Only files directly in the folder are deleted; subfolders are left, and GetFiles
            // throws if the folder does not exist.
            foreach (System.IO.FileInfo fileinfo in TheFolder.GetFiles())
            {
                fileinfo.Delete();
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {

            base.OnStartup(e);

        }
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {


                StringBuilder str = new StringBuilder();
                // A terminating exception gets an extra leading line. The text ends with the
                // exception's Message, or with the object's ToString text when the thrown object
                // is not an Exception.
                if (e.IsTerminating)
                {
                    str.Append("程序发生致命错误，将终止，请联系运营商！\n");
                }
                str.Append("捕获未处理异常：");
                if (e.ExceptionObject is Exception)
                {
                    str.Append(((Exception)e.ExceptionObject).Message);
                }
                else
                {
                    str.Append(e.ExceptionObject);
                }

                // Unlike the other two handlers, this one sends only the message text, not the
                // full exception with its stack trace.
                GoogleAnalysis.Shared.AnalysisServices.SendExceptionTrack(str.ToString(), "格式工厂", "3.0.2");
               
            }
            catch (Exception)
            { }
        }

        private void TaskScheduler_UnobservedTaskException(object sender, System.Threading.Tasks.UnobservedTaskExceptionEventArgs e)
        {
            try
            {

                string str = "捕获线程内未处理异常：" + e.Exception.Message;
                // Marking the exception observed stops the runtime from treating it as unhandled
                // when the faulted task is collected.
                e.SetObserved();
                GoogleAnalysis.Shared.AnalysisServices.SendExceptionTrack(e.Exception.ToString(), "格式工厂", "3.0.2");
            }
            catch (Exception)
            {
            }
        }

        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {

            try
            {
                // Setting Handled keeps the application running after an exception on the UI
                // thread.
                e.Handled = true;
                GoogleAnalysis.Shared.AnalysisServices.SendExceptionTrack(e.Exception.ToString(), "格式工厂", "3.0.2");
            }
            catch
            {

            }
        }

        public void Activate()
        {
            // Show makes a hidden main window visible again before Activate brings it to the
            // foreground.
            this.MainWindow.Show();
            this.MainWindow.Activate();

        }



    }


    public class SingleInstanceManager : Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase
    {
        private App app;

        public SingleInstanceManager()
        {
            // With single-instance mode on, a later launch raises OnStartupNextInstance in the
            // running instance instead of running OnStartup again.
            IsSingleInstance = true;
        }

        protected override bool OnStartup(Microsoft.VisualBasic.ApplicationServices.StartupEventArgs e)
        {

            app = new App();
            // Run blocks until the WPF application shuts down; returning false then tells the base
            // class not to start its own message loop.
            app.Run();
            return false;
        }
        protected override void OnStartupNextInstance(Microsoft.VisualBasic.ApplicationServices.StartupNextInstanceEventArgs eventArgs)
        {
            base.OnStartupNextInstance(eventArgs);
            app.Activate();
        }

    }


}
