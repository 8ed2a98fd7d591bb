/*
 * Typed holder for one comm object's value, held as int, string or byte array, converting it to
 * and from the int and text forms the base class asks for.
 */
using System;
using System.Globalization;

namespace TelleVel.Data.CommUtils
{
    public class CommObjectEntry<T> : CommObjectEntryBase
    {
        public T Value { get; set; }

        /// <summary>
        /// A null value, an unparsable string or any other type gives 0; the string "12" gives 12,
        /// "abc" gives 0.
        /// </summary>
        public override int GetValueAsInt()
        {
            switch (Value)
            {
                case int number:
                    return number;
                case string text:
                    int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int parsed);
                    return parsed;
                case byte[] bytes:
                    // Little endian, as the bus transfers it; missing bytes count as zero.
                    byte[] padded = new byte[4];
                    // {1, 2} is padded to {1, 2, 0, 0} and reads as 513; bytes past the fourth are
                    // ignored.
                    Array.Copy(bytes, padded, Math.Min(bytes.Length, 4));
                    return BitConverter.ToInt32(padded, 0);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Strings get invariant digits and byte arrays the four bytes from BitConverter; any other
        /// T takes the int itself.
        /// </summary>
        public override void SetValueFromInt(int value)
        {
            object converted;
            if (typeof(T) == typeof(string))
            {
                converted = value.ToString(CultureInfo.InvariantCulture);
            }
            else if (typeof(T) == typeof(byte[]))
            {
                converted = BitConverter.GetBytes(value);
            }
            else
            {
                converted = value;
            }
            Value = (T)converted;
        }

        /// <summary>
        /// Byte arrays become hyphenated hex pairs such as "01-0A"; other values use invariant
        /// formatting, so 1.5 never reads "1,5".
        /// </summary>
        public override string GetValueAsString()
        {
            switch (Value)
            {
                case null:
                    return string.Empty;
                case byte[] bytes:
                    return BitConverter.ToString(bytes);
                default:
                    return Convert.ToString(Value, CultureInfo.InvariantCulture);
            }
        }
    }
}
