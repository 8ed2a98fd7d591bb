/*
 * Pulls a bit field out of a bound number and turns it into display text. It shifts the raw data
 * right, masks it, and then looks the result up in an optional key/value list. When no key
 * matches, it pads the number as decimal, or as "0x" hex for widths 2, 4 and 8. All numeric inputs
 * go through MyCustomConvert, which accepts plain decimal or "0x"-prefixed hex text.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Data;
using TelleVel.Models.Helpers;

namespace TelleVel.Converters
{
    public class ListBoxBitMaskConverter : IMultiValueConverter
    {
        // hex string with prefix "0x" as variable, prepadded with {0}.
        private const string _x = "X";
        /// <summary>
        /// Composite format that puts the "0x" prefix in front of the padded hex digits.
        /// </summary>
        private const string _prepadded_hex_string__0x_0_ = "0x{0}";
        private const string _hex_string_prefix__0x = "0x";

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {

            /*if values[0] = incoming data
            *  values[1] = schnittmenge aus 0xFFFF und bitsize
            *  values[2] = shiftwert der bits 
            *  values[3] = isBigEndian
            *  values[4] = mask kompensation
            *  values[5] = keyvalue of the r/w dict
            */
            int maskvalue = 0;
            string stringValue = string.Empty;

            // All six values must be present, but only the first five must be non-null; the lookup
            // list in values[5] is optional.
            if (values.Length == 6 && values[0] != null && values[1] != null && values[2] != null && values[3] != null && values[4] != null)
            {
                int inputdata = MyCustomConvert(values[0]);
                int calculation = MyCustomConvert(values[1]);
                int shiftvalue = MyCustomConvert(values[2]);
                // The big-endian flag is honoured only when it arrives as a real bool; a string
                // such as "True" counts as false.
                bool isBigEndian = values[3] is bool ? (bool)values[3] : false;
                int bitsize = MyCustomConvert(values[4]);
                // Example: input 0xABCD, shift 4 and mask 0xFF give (0xABC) & 0xFF = 0xBC, which
                // is 188.
                maskvalue = (inputdata >> shiftvalue) & calculation;
                if(values[5] != null)
                {
                    ObservableCollection<KeyValuePair> test = values[5] as ObservableCollection<KeyValuePair>;
                    if (test != null)
                    {
                        // The first entry whose key matches wins. Numeric keys are compared as
                        // integers, so "05" matches 5, and other keys are compared as text.
                        for (int i = 0; i < test.Count; i++)
                        {
                            if (int.TryParse(test[i].Key, out var key))
                            {
                                if (key == maskvalue)
                                {
                                    return test[i].Value;
                                }
                            }
                            else
                            {
                                if (test[i].Key == maskvalue.ToString())
                                {
                                    return (test[i].Value);
                                }
                            }
                        }
                    }
                }
                stringValue = maskvalue.ToString();
                // In the big-endian case the decimal text is padded to bitsize digits, so 5 with
                // bitsize 4 becomes "0005".
                if (isBigEndian)
                {
                    return stringValue.PadLeft(bitsize, '0');
                }
                else
                {
                    bool resultisint = int.TryParse(stringValue, out var hexresult);
                    if (resultisint)
                    {
                        // For widths 2, 4 and 8 the value is shown as hex, so 188 with width 4
                        // becomes "0x00BC". Any other width keeps the decimal text.
                        switch (bitsize)
                        {
                            case 2:
                            case 4:
                            case 8:
                                return string.Format(_prepadded_hex_string__0x_0_,
                                hexresult.ToString(_x).PadLeft(bitsize, '0'));
                            default: return stringValue;
                        }
                    }
                    else
                    {
                        return stringValue;
                    }
                }
            }
            // Binding.DoNothing leaves the target's current text untouched when inputs are
            // missing.
            return Binding.DoNothing;
        }


        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #region Helper Methods

        /// <summary>
        /// If the text contains "0x" anywhere, every occurrence is removed and the rest is parsed
        /// as hex. A FormatException is swallowed, and decimal text that fails TryParse also yields
        /// 0.
        /// </summary>
        private int MyCustomConvert(object inputValue = null)
        {
            int Value = 0;
            try
            {
                if (inputValue.ToString().Contains(_hex_string_prefix__0x))
                {
                    Value = int.Parse(inputValue.ToString().Replace(_hex_string_prefix__0x, string.Empty), NumberStyles.HexNumber);
                }
                else
                {
                    int.TryParse(inputValue.ToString(), out Value);
                }
            }
            catch (FormatException)
            {
            }
            return Value;
        }
        #endregion
    }
}
