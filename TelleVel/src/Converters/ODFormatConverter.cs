/*
 * Formats an object's raw value for display from three bound inputs: the value, a decimal flag and
 * a format length. Byte arrays become hex or ASCII text. Decimal values are zero-padded, and
 * non-decimal numbers become masked hex for lengths 2, 4 and 8. With the decimal flag set and
 * length 100 or 101, the int's bits are reinterpreted as a float. Each call overwrites the public
 * IsDecimal and FormatLength properties, so they hold the settings of the latest conversion.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Data;
using lanbenia.techbase.numeric;
using TelleVel.Properties;

namespace TelleVel.Converters
{
    public class ODFormatConverter : IMultiValueConverter
    {
        public bool IsDecimal { get; set; }
        public int FormatLength { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var isFloat = false;
            object objectValue;

            // Any count other than three leaves the target unchanged.
            if (values.Length != 3)
            {
                return Binding.DoNothing;
            }

            // A null value still takes part as empty text, while a null flag or length stops the
            // conversion below.
            var inValue = values[0] == null ? string.Empty : values[0].ToString();

            if (values[1] != null)
            {
                objectValue = values[1];

                // A non-bool flag is treated as false, which selects the hex path.
                if (objectValue is bool isDecimal)
                {
                    IsDecimal = isDecimal;
                }
                else
                {
                    IsDecimal = false;
                }
            }
            else
            {
                return Binding.DoNothing;
            }


            if (values[2] != null)
            {
                objectValue = values[2];

                if (objectValue is int length)
                {
                    FormatLength = length;

                    if (IsDecimal && (FormatLength == 100 || FormatLength == 101))
                    {
                        isFloat = true;
                    }
                }
                else
                {
                    // A length that isn't a boxed int falls back to 10 digits for decimal and 4
                    // for hex. It can never select the float path.
                    FormatLength = IsDecimal ? 10 : 4;
                }
            }
            else
            {
                return Binding.DoNothing;
            }

            if (values[0] != null)
            {
                // Byte arrays are handled before any number parsing: lengths 2, 4 and 8 give hex
                // text, and any other length decodes the bytes as ASCII.
                if (values[0].GetType() == typeof(byte[]))
                {
                    if (FormatLength == 2 || FormatLength == 4 || FormatLength == 8)
                    {
                        return BinaryConvertor.ByteArrayToHexString(values[0] as byte[]);
                    }

                    return Encoding.ASCII.GetString(values[0] as byte[]);
                }
            }

            if (isFloat)
            {
                // The int's bits are read as a single-precision float, so 1065353216 (0x3F800000)
                // becomes 1.0.
                if (int.TryParse(inValue, out var intValue))
                {
                    var deCulture = CultureInfo.CreateSpecificCulture("de-DE");
                    var bytes = BitConverter.GetBytes(intValue);
                    var floatValue = BitConverter.ToSingle(bytes, 0);
                    objectValue = values[2];

                    if (objectValue is int val)
                    {
                        if (val == 101)
                        {
                            // The German culture prints a comma as the decimal separator, so 1.5
                            // becomes "1,5E+00".
                            return floatValue.ToString(@"0.########E+00", deCulture);
                        }
                        if (val == 100)
                        {
                            return floatValue.ToString(Resources.DataEntry_GetValueAsString_G9, deCulture);
                        }
                    }

                    // Text that doesn't parse as an int shows as "0" rather than the raw input.
                    return "0";
                }
                return "0";
            }
            else
            {
                if (IsDecimal)
                {
                    // Decimal text is only left-padded, not parsed: "42" with length 10 becomes
                    // "0000000042".
                    return inValue.PadLeft(FormatLength, '0');
                }
                else
                {
                    // Parsing as uint first and then as int lets negative text through as its
                    // two's-complement pattern: "-1" becomes 0xFFFFFFFF.
                    var isNumber = uint.TryParse(inValue, out var hexresult);
                    if (!isNumber && int.TryParse(inValue, out var intval))
                    {
                        hexresult = (uint)intval;
                        isNumber = true;
                    }

                    if (isNumber)
                    {

                        if (FormatLength == 2)
                        {
                            // Masking to the display width keeps the digit count equal to
                            // FormatLength. With length 4, 0xFFFFFFFF is cut to 0xFFFF, which is
                            // 65535.
                            hexresult = hexresult & 0xFF;
                        }

                        if (FormatLength == 4)
                        {
                            hexresult = hexresult & 0xFFFF;
                        }

                        if (FormatLength == 2 || FormatLength == 4 || FormatLength == 8)
                        {
                            return string.Format(Resources.prepadded_hex_string__0x_0_, hexresult.ToString(Resources.String_Format_X).PadLeft(FormatLength, '0'));
                        }

                        // Numbers with lengths other than 2, 4 and 8 are shown as the original
                        // text.
                        return inValue;
                    }

                    return inValue;
                }
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Edited text is pushed back only to the value binding; the flag and length sources
            // are left unchanged.
            return new object[] { value, Binding.DoNothing, Binding.DoNothing };
        }
    }
}
