using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FactoryModel.Model;

namespace FactoryService.Util
{
    /// <summary>
    /// Joins clips in order into one video through ffmpeg.
    /// </summary>
    public class CmdVideoJoinHelper
    {
        private readonly IList<JoinListModel> models;
        private readonly Action<TimeSpan> progress;

        /// <param name="progress">Gets the output time reached; may be null.</param>
        public CmdVideoJoinHelper(IList<JoinListModel> models, Action<TimeSpan> progress)
        {
            this.models = models;
            this.progress = progress;
        }

        /// <summary>
        /// Writes the joined clips into folder as fileName with the extension of the first clip
        /// that has a picture, each clip scaled and padded to width by height at that clip's frame
        /// rate, a clip without audio given silence and one without a picture given black;
        /// fileName comes in without extension and goes out as the written file's path.
        /// </summary>
        public void RunVideoJoin(int width, int height, string folder, ref string fileName)
        {
            Directory.CreateDirectory(folder);
            var first = models.FirstOrDefault(m => !string.IsNullOrEmpty(m.Rate)) ?? models[0];
            // Clips of different frame rates are brought to one, or the concat never ends.
            var frameRate = string.IsNullOrEmpty(first.FormatRate) ? "25" : first.FormatRate.Replace(" fps", string.Empty);
            fileName = FFmpegProcess.FreePath(folder, fileName, Path.GetExtension(first.FileSource));
            var inputs = new StringBuilder();
            var filter = new StringBuilder();
            var concat = new StringBuilder();
            for (int i = 0; i < models.Count; i++)
            {
                inputs.Append(" -i ").Append(FFmpegProcess.Quote(models[i].FileSource));
                if (string.IsNullOrEmpty(models[i].Rate))
                {
                    filter.AppendFormat("color=c=black:s={1}x{2}:r={3}:d={4},setsar=1,format=yuv420p[v{0}];", i, width, height, frameRate, FFmpegProcess.Seconds(models[i].Duration.TotalSeconds));
                }
                else
                {
                    filter.AppendFormat("[{0}:v]scale={1}:{2}:force_original_aspect_ratio=decrease,pad={1}:{2}:(ow-iw)/2:(oh-ih)/2,fps={3},setsar=1,format=yuv420p[v{0}];", i, width, height, frameRate);
                }
                if (models[i].HasAudio)
                {
                    filter.AppendFormat("[{0}:a]aresample=44100,aformat=channel_layouts=stereo[a{0}];", i);
                }
                else
                {
                    filter.AppendFormat("anullsrc=r=44100:cl=stereo,atrim=duration={1}[a{0}];", i, FFmpegProcess.Seconds(models[i].Duration.TotalSeconds));
                }
                concat.AppendFormat("[v{0}][a{0}]", i);
            }
            filter.Append(concat).AppendFormat("concat=n={0}:v=1:a=1[v][a]", models.Count);
            FFmpegProcess.Run("-y" + inputs + " -filter_complex \"" + filter + "\" -map \"[v]\" -map \"[a]\" " + FFmpegProcess.Quote(fileName), progress);
        }
    }
}
