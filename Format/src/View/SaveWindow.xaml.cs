using System.Windows;

namespace Format.View
{
    /// <summary>
    /// Shows a join being written: its name, its size and how far it has got.
    /// </summary>
    public partial class SaveWindow : Window
    {
        public SaveWindow()
        {
            InitializeComponent();
        }

        public void SetFileName(string title)
        {
            fileName.Text = title;
        }

        public void SetRate(string width, string height)
        {
            rate.Text = width + " x " + height;
        }

        /// <summary>
        /// Percent done; may be called from any thread.
        /// </summary>
        public void ProgressUpdate(double value)
        {
            Dispatcher.Invoke(() => progress.Value = value);
        }
    }
}
