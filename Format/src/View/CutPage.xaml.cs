using FactoryService.Util;
using Format.Controls;
using Format.Utility;
using Format.ViewModel;
using System.Windows;
using System.Windows.Controls;
using FactoryService;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using FormatFactory.Utility;
using Unosquare.FFME.Common;
using Unosquare.FFME;

namespace Format.View
{
    public partial class CutPage : Page
    {
        private Unosquare.FFME.MediaElement Media;

        public CutPage()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(CutPage_Loaded);

            
        }

        /// <summary>
        /// The first Loaded adds the player to CutPageGrid and hands it to
        /// MediaElementCollection.CutMediaElement, which other code uses to reach the player. Later
        /// Loaded events, when the page is shown again, keep that player.
        /// </summary>
        private void CutPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (Media != null)
            {
                return;
            }
            Media = new Unosquare.FFME.MediaElement();
            Media.Name = "Media";
            Media.Background = new SolidColorBrush(Colors.White);
            // Media starts playing as soon as it is opened.
            Media.LoadedBehavior = Unosquare.FFME.Common.MediaPlaybackState.Play;
            this.CutPageGrid.Children.Add(Media);

            MediaElementCollection.CutMediaElement = Media;

        }

        public Grid MediaElementGrid
        {
            get { return this.CutPageGrid; }
        }


    }
}
