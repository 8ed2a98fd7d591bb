/*
 * Picks a highlight brush for one bit of a bound number. The inputs are the data value, a bit
 * position and a flag. The success brush is returned only when all three parse, the flag is true
 * and the bit at that position is set. Every other case, including wrong counts or nulls, yields
 * the shade brush.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using lanbenia.pnds.view.style;
using lanbenia.techbase.numeric;

namespace TelleVel.Converters
{
    public class IsSimpleBitSetConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length != 3 || values[0] == null || values[1] == null || values[2] == null)
            {
                return GenericResources.ReferenceShadeBrush2;
            }

            // Every value is read through ToString, so booleans must print as "True" or "False"
            // for bool.TryParse to accept them.
            if (int.TryParse(values[0].ToString(), out var dataValue) &&
                int.TryParse(values[1].ToString(), out var position) &&
                bool.TryParse(values[2].ToString(), out var dataIsChecked))
            {
                // Positions above 31 lie outside a 32-bit value, so they are rejected before
                // GetBit is called.
                if (position > 31)
                {
                    return GenericResources.ReferenceShadeBrush2;
                }

                // When the flag is false, the bit is never examined and the result is always the
                // shade brush.
                if (dataIsChecked)
                {
                    // The cast keeps the int's bit pattern, so a negative data value such as -1 is
                    // tested with every bit set.
                    if (BinaryConvertor.GetBit((uint)dataValue, position))
                    {
                        return GenericResources.ReferenceSuccessBrush;
                    }

                    return GenericResources.ReferenceShadeBrush2;
                }

                return GenericResources.ReferenceShadeBrush2;
            }

            return GenericResources.ReferenceShadeBrush2;
        }

        /// <summary>
        /// Modifies the targets to the source values.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetTypes">The target types.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The output values.</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
