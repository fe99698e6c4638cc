using System.Windows;
using System.Windows.Controls;
using FactoryService;
using Format.Utility;
using System.Windows.Media;
using Format.Properties;
using FactoryService.Util;
using Format.ViewModel;
using Unosquare.FFME;
using Unosquare.FFME.Common;
using FormatFactory.Utility;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Controls.Primitives;

namespace Format.View
{
    public partial class JoinPage : Page
    {
        public JoinPage()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(JoinPage_Loaded);
         }

        /// <summary>
        /// The first Loaded adds the player to JoinPageGrid and hands it to
        /// MediaElementCollection.JoinMediaElement, which other code uses to reach it. Later Loaded
        /// events, when the page is shown again, keep that player.
        /// </summary>
        private void JoinPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (Media != null)
            {
                return;
            }
            Media = new Unosquare.FFME.MediaElement();
            Media.Name = "Media";
            // Parsing "white" gives the same colour as Colors.White on the cut page.
            Media.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("white"));
            Media.LoadedBehavior = Unosquare.FFME.Common.MediaPlaybackState.Play;
            this.JoinPageGrid.Children.Add(Media);

            MediaElementCollection.JoinMediaElement = Media;
        }
        Unosquare.FFME.MediaElement Media;

        /// <summary>
        /// The timeline was moved: the view model finds the clip and the time in it.
        /// </summary>
        private void Timeline_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            Messenger.Default.Send<double>(timeline.Value, MessengerHelper.JoinListResetPause);
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            App.Locator.JoinListPanel.CloseCommandExecuted();
        }
    }
}
