/*
 * Adds two numeric binding values and shows the sum as a string, falling back to the first value's
 * text when the sum can't be formed. Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace TelleVel.Converters
{
    public class BitShiftContentConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values != null && values.Length == 2 && values[0] != null && values[1] != null)
            {
                int start;
                int bitshiftValue;
                // Both values go through ToString before parsing, so boxed ints and numeric
                // strings both work: start "3" and shift "5" give "8".
                if (int.TryParse(values[0].ToString(), out start) && int.TryParse(values[1].ToString(), out bitshiftValue))
                {
                    return (bitshiftValue + start).ToString();
                }
            }

            // Reached when the second value is null or either value fails to parse, so the first
            // value is shown unchanged.
            if (values != null && values.Length == 2 && values[0] != null)
            {
                return values[0].ToString();
            }

            return Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
