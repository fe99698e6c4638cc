using System.Windows.Controls;

namespace Format.Controls
{
    /// <summary>
    /// The overlay shown while files are read.
    /// </summary>
    public partial class WaitingControl : UserControl
    {
        public WaitingControl()
        {
            InitializeComponent();
        }
    }
}
