using System;
using System.Diagnostics;
using System.IO;
using FactoryService.Util;

namespace FactoryTests
{
    /// <summary>
    /// A folder of small clips that ffmpeg makes from its lavfi test sources.
    /// </summary>
    public sealed class Clips : IDisposable
    {
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "format-tests-" + Guid.NewGuid().ToString("N"));

        public Clips()
        {
            Directory.CreateDirectory(Folder);
        }

        /// <summary>
        /// Makes a clip of the given length, size and frame rate, with a tone when audio is true;
        /// with no size, the tone alone.
        /// </summary>
        public string Make(string name, int seconds, string size, bool audio, int rate = 25)
        {
            var path = Path.Combine(Folder, name);
            var picture = size == null ? string.Empty : $" -f lavfi -i testsrc=duration={seconds}:size={size}:rate={rate}";
            var tone = audio ? $" -f lavfi -i sine=duration={seconds}" : string.Empty;
            var ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", $"-y -loglevel error{picture}{tone} -pix_fmt yuv420p \"{path}\"") { UseShellExecute = false });
            ffmpeg.WaitForExit();
            return path;
        }

        public static TimeSpan Duration(string path)
        {
            VideoCmdHelper.GetVideoDuration(path, out TimeSpan duration, out _, out _);
            return duration;
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
