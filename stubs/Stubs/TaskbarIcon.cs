// Stand-in for Hardcodet's TaskbarIcon, which no registry here serves: it hands on to
// H.NotifyIcon.Wpf's tray icon.
using System;

namespace Hardcodet.Wpf.TaskbarNotification
{
    public class TaskbarIcon : H.NotifyIcon.TaskbarIcon
    {
        /// <summary>
        /// An icon kept in resources is never loaded into a window, so it is created here, once
        /// its properties are set.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            ForceCreate();
        }
    }
}
