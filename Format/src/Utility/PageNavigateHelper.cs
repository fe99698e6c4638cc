using Format.View;

namespace Format.Utility
{
    /// <summary>
    /// The one instance of each page that the main window's frame shows.
    /// </summary>
    public static class PageNavigateHelper
    {
        public static readonly MainPage MainPage = new MainPage();
        public static readonly FormatPage FormatPage = new FormatPage();
        public static readonly CutPage CutPage = new CutPage();
        public static readonly JoinPage JoinPage = new JoinPage();
        public static readonly MorePage MorePage = new MorePage();

        /// <summary>
        /// The window that shows the join being written, made anew for each save.
        /// </summary>
        public static SaveWindow SaveWindow { get; set; }
    }
}
