using System.Windows.Controls;
using Format.Utility;
using GalaSoft.MvvmLight;

namespace Format.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        private Page currentPage = PageNavigateHelper.MainPage;
        private bool showMenu = true;
        private bool isWaiting;

        /// <summary>
        /// The page that the main window's frame shows.
        /// </summary>
        public Page CurrentPage
        {
            get => currentPage;
            set => Set(ref currentPage, value);
        }

        /// <summary>
        /// Whether the side menu shows; it hides while the window is maximized.
        /// </summary>
        public bool ShowMenu
        {
            get => showMenu;
            set => Set(ref showMenu, value);
        }

        /// <summary>
        /// Whether the waiting overlay covers the window, while files are read.
        /// </summary>
        public bool IsWaiting
        {
            get => isWaiting;
            set => Set(ref isWaiting, value);
        }
    }
}
