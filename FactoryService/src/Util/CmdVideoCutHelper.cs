using System;
using System.IO;
using FactoryModel.Model;

namespace FactoryService.Util
{
    /// <summary>
    /// Writes a range of one video to a new file through ffmpeg.
    /// </summary>
    public class CmdVideoCutHelper
    {
        private readonly VideoCutModel model;
        private readonly Action<TimeSpan> progress;

        /// <param name="progress">Gets the output time reached; may be null.</param>
        public CmdVideoCutHelper(VideoCutModel model, Action<TimeSpan> progress)
        {
            this.model = model;
            this.progress = progress;
        }

        /// <summary>
        /// Writes the part from begin to end (seconds) into folder as fileName with the source's
        /// extension; fileName comes in without extension and goes out as the written file's path.
        /// </summary>
        public void RunVideoCut(double begin, double end, string folder, ref string fileName)
        {
            Directory.CreateDirectory(folder);
            fileName = FFmpegProcess.FreePath(folder, fileName, Path.GetExtension(model.MediaSource));
            FFmpegProcess.Run("-y -ss " + FFmpegProcess.Seconds(begin) + " -i " + FFmpegProcess.Quote(model.MediaSource)
                + " -t " + FFmpegProcess.Seconds(end - begin) + " -pix_fmt yuv420p " + FFmpegProcess.Quote(fileName), progress);
        }
    }
}
