/*
 * Wraps a bound Color in a new SolidColorBrush, giving null for a null or non-Color input.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace TelleVel.Converters
{
    public class ColorToBrushConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            Color color;
            // Unboxing anything other than a boxed Color throws, and the catch turns that into
            // null instead of a binding error.
            try
            {
                color = (Color)value;
            }
            catch
            {
                return null;
            }

            return new SolidColorBrush(color);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
    }
}
