using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace lanbenia.techbase.general
{
    /// <summary>
    /// Reads the <see cref="DescriptionAttribute"/> texts of enum values.
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>
        /// Gets the description of the enum value, or its name when it has none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            DescriptionAttribute attribute = field?.GetCustomAttribute<DescriptionAttribute>();
            return attribute?.Description ?? value.ToString();
        }

        /// <summary>
        /// Gets every value of the enum type (ordered by value) with its description; the key is the boxed enum value.
        /// </summary>
        public static IEnumerable<KeyValuePair<object, string>> AllValuesAndDescriptions(Type enumType)
        {
            List<KeyValuePair<object, string>> result = new List<KeyValuePair<object, string>>();
            foreach (Enum value in Enum.GetValues(enumType))
                result.Add(new KeyValuePair<object, string>(value, value.GetDescription()));
            return result;
        }

        /// <summary>
        /// Gets the first enum value whose description (or, failing that, whose name) equals the text.
        /// </summary>
        /// <exception cref="ArgumentException">No value has that description or name.</exception>
        public static T GetValueFromDescription<T>(this string description) where T : struct, Enum
        {
            if (description == null)
                throw new ArgumentNullException(nameof(description));

            foreach (T value in Enum.GetValues(typeof(T)))
            {
                if (value.GetDescription() == description)
                    return value;
            }

            if (Enum.IsDefined(typeof(T), description))
                return (T)Enum.Parse(typeof(T), description);

            throw new ArgumentException($"No {typeof(T).Name} value has the description '{description}'.", nameof(description));
        }
    }
}
