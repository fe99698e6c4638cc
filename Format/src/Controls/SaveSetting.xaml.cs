using System.Windows.Controls;

namespace Format.Controls
{
    /// <summary>
    /// The join's save dialog: output name, folder and size, bound to JoinSaveViewModel.
    /// </summary>
    public partial class SaveSetting : UserControl
    {
        public SaveSetting()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Proposes the joined video's size.
        /// </summary>
        public void SetRate(string width, string height)
        {
            App.Locator.JoinSave.Width = width;
            App.Locator.JoinSave.Height = height;
        }
    }
}
