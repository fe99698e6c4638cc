using System;
using System.IO;
using FactoryModel.Model;

namespace FactoryService.Util
{
    /// <summary>
    /// Converts one video to its model's FormatEnum through ffmpeg.
    /// </summary>
    public class CmdVideoFormatHelper
    {
        private readonly VideoFormatModel model;
        private readonly Action<TimeSpan> progress;

        /// <param name="progress">Gets the output time reached; may be null.</param>
        public CmdVideoFormatHelper(VideoFormatModel model, Action<TimeSpan> progress)
        {
            this.model = model;
            this.progress = progress;
        }

        /// <summary>
        /// Writes the converted file into folder, named after the source with the target's
        /// extension, and blocks until ffmpeg ends.
        /// </summary>
        public void RunVideoFormat(string folder, out string outFilePath)
        {
            Directory.CreateDirectory(folder);
            outFilePath = FFmpegProcess.FreePath(folder, Path.GetFileNameWithoutExtension(model.VideoSource), "." + model.FormatEnum.ToString().ToLowerInvariant());
            // ffmpeg takes each container's own codecs; 4:2:0 keeps the video playable everywhere.
            var pixels = model.FormatEnum == FormatEnum.GIF ? string.Empty : " -pix_fmt yuv420p";
            FFmpegProcess.Run("-y -i " + FFmpegProcess.Quote(model.VideoSource) + pixels + " " + FFmpegProcess.Quote(outFilePath), progress);
        }
    }
}
