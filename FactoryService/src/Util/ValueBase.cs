using System;
using System.IO;

namespace FactoryService.Util
{
    /// <summary>
    /// The program's folders: thumbnails under the temporary folder (cleared at exit), written
    /// videos under the user's Videos folder.
    /// </summary>
    public static class ValueBase
    {
        private static readonly string ImageRoot = Path.Combine(Path.GetTempPath(), "Format");
        private static readonly string VideoRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos), "Format");

        public static readonly string CutImageDirectory = Path.Combine(ImageRoot, "CutImage");
        public static readonly string FormatImageDirectory = Path.Combine(ImageRoot, "FormatImage");
        public static readonly string JoinImageDirectory = Path.Combine(ImageRoot, "JoinImage");
        public static readonly string CutVideoDirectory = Path.Combine(VideoRoot, "Cut");
        public static readonly string FormatVideoDirectory = Path.Combine(VideoRoot, "Format");
        public static readonly string JoinVideoDirectory = Path.Combine(VideoRoot, "Join");

        /// <summary>
        /// Creates every folder that is missing.
        /// </summary>
        public static void LoadData()
        {
            foreach (var folder in new[] { CutImageDirectory, FormatImageDirectory, JoinImageDirectory, CutVideoDirectory, FormatVideoDirectory, JoinVideoDirectory })
            {
                Directory.CreateDirectory(folder);
            }
        }
    }
}
