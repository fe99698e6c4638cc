using System;
using System.Linq;

namespace FactoryModel.Model
{
    /// <summary>
    /// Target of a conversion; the name in lower case is the output file's extension.
    /// </summary>
    public enum FormatEnum
    {
        None,
        Mp4,
        Avi,
        Mkv,
        Webm,
        Flv,
        Mov,
        GIF
    }

    public static class FormatEnumExtension
    {
        /// <summary>
        /// Maps a format name such as "mp4" or "GIF" (any case) to its FormatEnum; other text gives None.
        /// </summary>
        public static FormatEnum GetFormatEnum(this string type)
        {
            var name = Enum.GetNames(typeof(FormatEnum)).FirstOrDefault(n => string.Equals(n, type, StringComparison.OrdinalIgnoreCase));
            return name == null ? FormatEnum.None : (FormatEnum)Enum.Parse(typeof(FormatEnum), name);
        }
    }
}
