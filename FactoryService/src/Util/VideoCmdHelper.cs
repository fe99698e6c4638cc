using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace FactoryService.Util
{
    /// <summary>
    /// Reads a media file's properties from what ffmpeg prints about its input.
    /// </summary>
    public static class VideoCmdHelper
    {
        /// <summary>
        /// Gives the duration, the resolution as "WxH" and the bitrate in kb/s (the number alone).
        /// A file that is not media gives TimeSpan.Zero.
        /// </summary>
        public static void GetVideoDuration(string path, out TimeSpan duration, out string rate, out string bitrate)
        {
            var info = FFmpegProcess.Run("-i " + FFmpegProcess.Quote(path));
            duration = ReadDuration(info);
            rate = Read(info, @"Stream #.*: Video:.*?[, ](\d{2,5}x\d{2,5})\b");
            bitrate = Read(info, @"Duration:.*bitrate: (\d+) kb/s");
        }

        /// <summary>
        /// Gives the duration, the resolution "WxH", the bitrate in kb/s (other), the container
        /// format, the video codec (codeStyle) and the frame rate (formatRate), and returns
        /// whether the file has an audio stream.
        /// </summary>
        public static bool GetVideoAllDuration(string path, ref TimeSpan duration, ref string rate, ref string other, ref string format, ref string codeStyle, ref string formatRate)
        {
            var info = FFmpegProcess.Run("-i " + FFmpegProcess.Quote(path));
            duration = ReadDuration(info);
            rate = Read(info, @"Stream #.*: Video:.*?[, ](\d{2,5}x\d{2,5})\b");
            other = Read(info, @"Duration:.*bitrate: (\d+) kb/s");
            format = Read(info, @"Input #0, (.*), from '");
            codeStyle = Read(info, @"Stream #.*: Video: (\w+)");
            formatRate = Read(info, @"Stream #.*: Video:.*?([\d.]+ fps)");
            return Regex.IsMatch(info, @"Stream #.*: Audio:");
        }

        private static TimeSpan ReadDuration(string info)
        {
            var text = Read(info, @"Duration: (\d+:\d\d:\d\d(?:\.\d+)?)");
            return TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out TimeSpan duration) ? duration : TimeSpan.Zero;
        }

        private static string Read(string info, string pattern)
        {
            var match = Regex.Match(info, pattern);
            return match.Success ? match.Groups[1].Value : string.Empty;
        }
    }
}
