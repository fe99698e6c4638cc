using System;
using GalaSoft.MvvmLight;

namespace FactoryModel.Model
{
    /// <summary>
    /// One video of the cut page's playlist.
    /// </summary>
    public class VideoCutModel : ObservableObject
    {
        private int id;
        private string title;
        private string mediaSource;
        private TimeSpan duration;
        private string imageSource;

        public int Id { get => id; set => Set(ref id, value); }
        public string Title { get => title; set => Set(ref title, value); }
        /// <summary>
        /// The cut reads from this path and takes its extension for the output file.
        /// </summary>
        public string MediaSource { get => mediaSource; set => Set(ref mediaSource, value); }
        public TimeSpan Duration { get => duration; set => Set(ref duration, value); }
        public string ImageSource { get => imageSource; set => Set(ref imageSource, value); }
    }
}
