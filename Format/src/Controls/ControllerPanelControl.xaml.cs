using System.Windows.Controls;

namespace Format.Controls
{
    public partial class ControllerPanelControl : UserControl
    {
        public ControllerPanelControl()
        {
            InitializeComponent();
        }
    }
}
