using System.Windows.Controls;

namespace Format.Controls
{
    public partial class PlaylistPanelControl : UserControl
    {
        public PlaylistPanelControl()
        {
            InitializeComponent();
        }
    }
}
