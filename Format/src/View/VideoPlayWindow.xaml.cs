/*
 * Opens a window titled with the file's name, whose Media control is driven by a
 * VideoPlayViewModel. Once the window has loaded, it hands the path to Media.PlayCommand, and it
 * awaits Media.Close when the window closes.
 */
using System.IO;
using System.Windows;
using Format.Utility;
using Format.ViewModel;

namespace Format.View
{
    /// <summary>
    /// Plays one file, with the controls of VideoPlayViewModel.
    /// </summary>
    public partial class VideoPlayWindow : Window
    {
        public VideoPlayWindow(string path)
        {
            InitializeComponent();
            Title = Path.GetFileName(path);
            DataContext = new VideoPlayViewModel(Media);
            Loaded += (s, e) => Media.PlayCommand(path);
            Closed += async (s, e) => await Media.Close();
        }
    }
}
