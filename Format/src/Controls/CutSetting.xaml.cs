using System.Windows.Controls;

namespace Format.Controls
{
    /// <summary>
    /// The cut's save dialog: output name and folder, bound to ControllerPanelViewModel.
    /// </summary>
    public partial class CutSetting : UserControl
    {
        public CutSetting()
        {
            InitializeComponent();
        }
    }
}
