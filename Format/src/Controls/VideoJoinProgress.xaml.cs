using System.Windows.Controls;

namespace Format.Controls
{
    /// <summary>
    /// Dialog content that shows how far a piece of work has got.
    /// </summary>
    public partial class VideoJoinProgress : UserControl
    {
        public VideoJoinProgress()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Percent done; may be called from any thread.
        /// </summary>
        public void ProgressUpdate(double value)
        {
            Dispatcher.Invoke(() => progress.Value = value);
        }

        /// <summary>
        /// The work is done: the bar shows it full.
        /// </summary>
        public void Close()
        {
            progress.Value = 100;
        }
    }
}
