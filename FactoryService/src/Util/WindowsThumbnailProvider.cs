using System;
using System.IO;

namespace FactoryService.Util
{
    public enum ThumbnailOptions
    {
        None
    }

    /// <summary>
    /// Writes a video's thumbnail through ffmpeg.
    /// </summary>
    public static class WindowsThumbnailProvider
    {
        /// <summary>
        /// Writes a width by height JPEG of a telling frame of the video (scaled to fit, the rest
        /// black) into ValueBase.FormatImageDirectory, which is cleared at exit, and gives its path,
        /// or an empty string when no frame could be read.
        /// </summary>
        public static void BitmapToBitmapImage(string path, int width, int height, ThumbnailOptions options, out string source)
        {
            Directory.CreateDirectory(ValueBase.FormatImageDirectory);
            var image = Path.Combine(ValueBase.FormatImageDirectory, Guid.NewGuid().ToString("N") + ".jpg");
            var filter = string.Format("thumbnail,scale={0}:{1}:force_original_aspect_ratio=decrease,pad={0}:{1}:(ow-iw)/2:(oh-ih)/2", width, height);
            FFmpegProcess.Run("-y -i " + FFmpegProcess.Quote(path) + " -vf " + filter + " -frames:v 1 " + FFmpegProcess.Quote(image));
            source = File.Exists(image) ? image : string.Empty;
        }
    }
}
