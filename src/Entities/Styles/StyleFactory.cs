using System.Drawing;
using System.IO;

namespace TALDANEX.Entities.Styles
{
    /// <summary>
    /// Writes and reads styles.
    /// </summary>
    public static class StyleFactory
    {
        /// <summary>
        /// The version of the style format.
        /// </summary>
        public static float version;

        /// <summary>
        /// Writes the version, then the style's color as ARGB.
        /// </summary>
        public static void SaveStyle(Stream stream, Style style)
        {
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(version);
            writer.Write(style.Color.ToArgb());
            writer.Flush();
        }

        /// <summary>
        /// Reads the version and the color back into a new style.
        /// </summary>
        public static Style LoadStyle(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            version = reader.ReadSingle();
            Style style = new Style();
            style.Color = Color.FromArgb(reader.ReadInt32());
            return style;
        }
    }
}
