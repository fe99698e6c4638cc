using System;

namespace Format.ViewModel
{
    /// <summary>
    /// What the pages and view models ask of the main window's ad panels; MainWindow sets the
    /// handlers.
    /// </summary>
    public static class AdsActionHelper
    {
        /// <summary>
        /// Closes every panel.
        /// </summary>
        public static Action AdsCloseAction;
        /// <summary>
        /// The cut page's playlist opened (true) or closed (false).
        /// </summary>
        public static Action<bool> CutAdsjumboPanelOpenAction;
        /// <summary>
        /// The cut page's player opened (true) or closed (false) a file.
        /// </summary>
        public static Action<bool> CutAdsjumboActionMediaOpen;
        /// <summary>
        /// Asks for the panels of a page: 1 home, 2 cut, 3 format.
        /// </summary>
        public static Action<int> AdsPageAction;
    }
}
