/*
 * Registers the application's view models with MvvmLight's SimpleIoc container and exposes each
 * one through a property that resolves it through CommonServiceLocator. Because SimpleIoc keeps
 * one instance per registered type, every getter for a type returns the same shared object. The
 * locator also holds two panel-open flags. Opening the play list panel fires a callback after 100
 * ms on a background thread, while closing fires it at once.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using Microsoft.VisualBasic.FileIO;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Management;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Threading;
using Unosquare.FFME.Common;

namespace Format.ViewModel
{
    /// <summary>
    /// This class provides access to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator : ViewModelBase
    {
        bool m_IsPropertiesPanelOpen;
        /// <summary>
        /// The play list panel starts open and the properties panel starts closed.
        /// </summary>
        bool m_IsPlaylistPanelOpen = true;
        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {
            // This must run before any getter below, since ServiceLocator.Current throws until a
            // provider is set.
            ServiceLocator.SetLocatorProvider(()=>SimpleIoc.Default);


            // Register only records the type; SimpleIoc builds the instance on the first
            // GetInstance call and returns that same one afterwards.
            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<TaskbarIconViewModel>();
            //播放列表
            SimpleIoc.Default.Register<PlayListPanelViewModel>();
            //控制面板
            SimpleIoc.Default.Register<ControllerPanelViewModel>();

            //视频格式
            SimpleIoc.Default.Register<VideoFormatViewModel>();

            //视频合并
            SimpleIoc.Default.Register<JoinListPanelViewModel>();
            SimpleIoc.Default.Register<JoinSaveViewModel>();

            //按钮菜单中其他功能
            SimpleIoc.Default.Register<MoreViewModel>();

        }
        public MainViewModel Main
        {
            get
            {
                // Each read goes back to the container rather than caching, so it depends on the
                // registrations made in the constructor.
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }
        public TaskbarIconViewModel TaskbarIcon
        {
            get
            {
                return ServiceLocator.Current.GetInstance<TaskbarIconViewModel>();
            }
        }

        //播放列表
        public PlayListPanelViewModel PlayListPanel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<PlayListPanelViewModel>();
            }
        }

        //控制面板
        public ControllerPanelViewModel ControllerPanel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ControllerPanelViewModel>();
            }
        }

        //视频格式
        public VideoFormatViewModel VideoFormat
        {
            get
            {
                return ServiceLocator.Current.GetInstance<VideoFormatViewModel>();
            }
        }

        //视频合并

        public JoinListPanelViewModel JoinListPanel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<JoinListPanelViewModel>();
            }
        }

        public JoinSaveViewModel JoinSave
        {
            get
            {
                return ServiceLocator.Current.GetInstance<JoinSaveViewModel>();
            }
        }

        //按钮菜单中其他功能
        public MoreViewModel More
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MoreViewModel>();
            }
        }   

        public static void Cleanup()
        {
        }
  
        public bool IsPlaylistPanelOpen
        {
            get =>
                m_IsPlaylistPanelOpen;
            set
            {
                Set(ref m_IsPlaylistPanelOpen, value);
                // The callback fires on every assignment, even when Set found the value unchanged
                // and raised no change notification.
                if (value)
                {
                    // Opening defers the callback: a pool thread sleeps 100 ms and then invokes
                    // it, so the handler runs off the UI thread and must marshal any UI work
                    // itself.
                    Task.Run(() =>
                    {
                        Thread.Sleep(100);
                        // The null-conditional call skips the callback when none has been
                        // assigned.
                        AdsActionHelper.CutAdsjumboPanelOpenAction?.Invoke(value);

                    });
                }
                else
                    AdsActionHelper.CutAdsjumboPanelOpenAction?.Invoke(value);
            


            }
        }

        public bool IsPropertiesPanelOpen
        {
            get =>
                m_IsPropertiesPanelOpen;
            set
            {
                // Only raises the change notification; nothing else reacts to this flag here.
                Set(ref m_IsPropertiesPanelOpen, value);

            }
        }


    }
}
