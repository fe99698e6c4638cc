using System;
using GalaSoft.MvvmLight;

namespace FactoryModel.Model
{
    /// <summary>
    /// One clip of the join list.
    /// </summary>
    public class JoinListModel : ObservableObject
    {
        private int id;
        private string title;
        private string fileSource;
        private TimeSpan duration;
        private double percent;
        private bool hasAudio;
        private string format;
        private string codeStyle;
        private string imageSource;
        private DateTime createTime;
        private string codeTitle;
        private string rate;
        private string formatRate;

        public int Id { get => id; set => Set(ref id, value); }
        public string Title { get => title; set => Set(ref title, value); }
        public string FileSource { get => fileSource; set => Set(ref fileSource, value); }
        public TimeSpan Duration { get => duration; set => Set(ref duration, value); }
        /// <summary>
        /// The clip's share of the joined length, from 0 to 1.
        /// </summary>
        public double Percent { get => percent; set => Set(ref percent, value); }
        public bool HasAudio { get => hasAudio; set => Set(ref hasAudio, value); }
        /// <summary>
        /// Container format as ffmpeg names it, such as "mov".
        /// </summary>
        public string Format { get => format; set => Set(ref format, value); }
        /// <summary>
        /// Video codec, such as "h264".
        /// </summary>
        public string CodeStyle { get => codeStyle; set => Set(ref codeStyle, value); }
        public string ImageSource { get => imageSource; set => Set(ref imageSource, value); }
        public DateTime CreateTime { get => createTime; set => Set(ref createTime, value); }
        public string CodeTitle { get => codeTitle; set => Set(ref codeTitle, value); }
        /// <summary>
        /// Resolution as "WxH".
        /// </summary>
        public string Rate { get => rate; set => Set(ref rate, value); }
        /// <summary>
        /// Frame rate, such as "25 fps".
        /// </summary>
        public string FormatRate { get => formatRate; set => Set(ref formatRate, value); }
    }
}
