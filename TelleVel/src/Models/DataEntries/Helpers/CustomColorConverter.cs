/*
 * Extension methods copying the alpha, red, green and blue channels between System.Drawing and
 * System.Windows.Media colors without changing any channel value.
 */
using System;
using System.Windows.Media;

namespace TelleVel.Models.DataEntries.Helpers {
    /// <summary>
    /// Converter between System.Drawing and System.Windows.Media colors
    /// </summary>
    public static class CustomColorConverter {
        public static Color ToSWMColor(this System.Drawing.Color color) => Color.FromArgb(color.A, color.R, color.G, color.B);
        public static System.Drawing.Color ToSDColor(this Color color) => System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
    }
}
