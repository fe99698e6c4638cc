using System.Windows;
using System.Windows.Shell;

namespace Format.Utility
{
    /// <summary>
    /// Gives a window without the system frame its resize edges and lets its own title bar stand
    /// in for the caption.
    /// </summary>
    public class WindowBehaviorHelper
    {
        public WindowBehaviorHelper(Window window)
        {
            window.WindowStyle = WindowStyle.None;
            WindowChrome.SetWindowChrome(window, new WindowChrome
            {
                CaptionHeight = 0,
                GlassFrameThickness = new Thickness(0),
                ResizeBorderThickness = new Thickness(6)
            });
        }
    }
}
