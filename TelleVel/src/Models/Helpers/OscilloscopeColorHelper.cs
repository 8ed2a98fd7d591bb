using System.Windows.Media;
using System.Xml.Serialization;

namespace TelleVel.Models.Helpers
{
    /// <summary>
    /// The colours an oscilloscope gives its channels, in the order they are handed out.
    /// </summary>
    public static class OscilloscopeColorHelper
    {
        public static List<Color> OscilloscopeColors { get; } = new List<Color>
        {
            Colors.RoyalBlue, Colors.Crimson, Colors.ForestGreen, Colors.DarkOrange,
            Colors.DarkViolet, Colors.DarkCyan, Colors.Goldenrod, Colors.DeepPink,
            Colors.SaddleBrown, Colors.SlateGray,
        };

        public static Color DefaultOscilloscopeColor => OscilloscopeColors[0];

        /// <summary>
        /// Maps each of the given colours to an oscilloscope colour: one that already is one stays,
        /// each other takes the next colour that none of them uses yet (the list starts over when
        /// all are used).
        /// </summary>
        public static Dictionary<Color, Color> MapColorsToOscilloscopeColor(IEnumerable<Color> colors)
        {
            var map = new Dictionary<Color, Color>();
            var distinct = colors.Distinct().ToList();
            var used = new HashSet<Color>(distinct.Where(OscilloscopeColors.Contains));
            int next = 0;
            foreach (Color color in distinct)
            {
                if (OscilloscopeColors.Contains(color))
                {
                    map[color] = color;
                    continue;
                }
                Color free = OscilloscopeColors.FirstOrDefault(c => !used.Contains(c));
                if (!used.Contains(free))
                {
                    used.Add(free);
                }
                else
                {
                    free = OscilloscopeColors[next++ % OscilloscopeColors.Count];
                }
                map[color] = free;
            }
            return map;
        }
    }

    /// <summary>
    /// Stands for a System.Windows.Media.Color in XML, written as its ARGB value.
    /// </summary>
    public class XmlWindowsMediaColor
    {
        private Color color = Colors.Black;

        public XmlWindowsMediaColor()
        {
        }

        public XmlWindowsMediaColor(Color color)
        {
            this.color = color;
        }

        [XmlText]
        public uint Argb
        {
            get => ColorToUint(color);
            set => color = ColorFromUint(value);
        }

        public static uint ColorToUint(Color color) =>
            ((uint)color.A << 24) | ((uint)color.R << 16) | ((uint)color.G << 8) | color.B;

        public static Color ColorFromUint(uint argb) =>
            Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);

        public static implicit operator Color(XmlWindowsMediaColor xmlColor) => xmlColor?.color ?? Colors.Black;

        public static implicit operator XmlWindowsMediaColor(Color color) => new XmlWindowsMediaColor(color);
    }
}
