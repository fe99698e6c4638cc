using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Format.Utility;
using Format.ViewModel;

namespace Format.View
{
    public partial class MainPage : Page
    {
        public MainPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Closes all panels first. It then switches page and asks for cut-page panels 2 and 3
        /// after 200 ms.
        /// </summary>
        internal void btnVideoCut_Click(object sender, RoutedEventArgs e)
        {
            ShowPage(PageNavigateHelper.CutPage, 2);
        }

        /// <summary>
        /// Closes all panels, shows page and asks for the panels of adsIndex after 200 ms.
        /// </summary>
        internal static void ShowPage(Page page, int adsIndex)
        {
            AdsActionHelper.AdsCloseAction?.Invoke();
            App.Locator.Main.CurrentPage = page;
            Task.Run(() => {
                Thread.Sleep(200);
                AdsActionHelper.AdsPageAction?.Invoke(adsIndex);
            });
        }

        private void btnVideoJoin_Click(object sender, RoutedEventArgs e)
        {
            // The join page neither closes nor requests any panels.
            App.Locator.Main.CurrentPage = PageNavigateHelper.JoinPage;
        }

        /// <summary>
        /// Coming from the home page, the panels are left as they are. From any other page the side
        /// panels are closed, then requested again through index 3.
        /// </summary>
        internal void btnVideoFormat_Click(object sender, RoutedEventArgs e)
        {
            if (App.Locator.Main.CurrentPage == PageNavigateHelper.MainPage)
            {
                App.Locator.Main.CurrentPage = PageNavigateHelper.FormatPage;
                return;
            }

            ShowPage(PageNavigateHelper.FormatPage, 3);
        }

    }
}
