using System;
using GalaSoft.MvvmLight;

namespace FactoryModel.Model
{
    /// <summary>
    /// One video of the format page's list and the state of its conversion.
    /// </summary>
    public class VideoFormatModel : ObservableObject
    {
        private int id;
        private string title;
        private string videoSource;
        private FormatEnum formatEnum;
        private string currentStatus;
        private TimeSpan duration;
        private string bitRate;
        private string imageSource;
        private string rate;
        /// <summary>
        /// New entries start enabled and ready to convert.
        /// </summary>
        private bool enable = true;
        private bool canFormat = true;
        private bool isFormatted;
        private double progress;
        private string savedFileSource;
        private bool isSelected;

        public int Id { get => id; set => Set(ref id, value); }
        public string Title { get => title; set => Set(ref title, value); }
        public string VideoSource { get => videoSource; set => Set(ref videoSource, value); }
        /// <summary>
        /// Picks the output extension, and for GIF it also leaves out the yuv420p pixel format.
        /// </summary>
        public FormatEnum FormatEnum { get => formatEnum; set => Set(ref formatEnum, value); }
        public string CurrentStatus { get => currentStatus; set => Set(ref currentStatus, value); }
        public TimeSpan Duration { get => duration; set => Set(ref duration, value); }
        /// <summary>
        /// The file's size worked out from its bitrate, as "5.86M" or "750.00k".
        /// </summary>
        public string BitRate { get => bitRate; set => Set(ref bitRate, value); }
        public string ImageSource { get => imageSource; set => Set(ref imageSource, value); }
        /// <summary>
        /// Resolution as "WxH".
        /// </summary>
        public string Rate { get => rate; set => Set(ref rate, value); }
        /// <summary>
        /// Enable and CanFormat start true, while IsFormatted and IsSelected start false.
        /// </summary>
        public bool Enable { get => enable; set => Set(ref enable, value); }
        public bool CanFormat { get => canFormat; set => Set(ref canFormat, value); }
        public bool IsFormatted { get => isFormatted; set => Set(ref isFormatted, value); }
        public double Progress { get => progress; set => Set(ref progress, value); }
        public string SavedFileSource { get => savedFileSource; set => Set(ref savedFileSource, value); }
        public bool IsSelected { get => isSelected; set => Set(ref isSelected, value); }
    }
}
