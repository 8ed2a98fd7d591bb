/*
 * Measures the size a string would have if drawn with a TextBlock's font family, style, weight,
 * stretch and size, without changing the TextBlock's own text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MideRen
{
    public static class TextBlockExtensions
    {
        public static Size MeasureString(this TextBlock textBlock, string candidate)
        {
            // Culture and left-to-right direction are fixed here rather than taken from the
            // TextBlock, and the brush only colours glyphs, so it does not change the measured
            // size.
            var formattedText = new FormattedText(
                candidate,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch),
                textBlock.FontSize,
                Brushes.Black,
                new NumberSubstitution(),
                1);

            return new Size(formattedText.Width, formattedText.Height);
        }
    }

}
