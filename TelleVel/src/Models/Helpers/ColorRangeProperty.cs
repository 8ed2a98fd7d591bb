/*
 * Holds one coloured range for the property grid: the inherited key and value, plus optional
 * bounds, a colour, a description and a bold flag. Each property goes through the base Set, so
 * PropertyChanged is raised only when the new value differs from the stored one. The colour is
 * stored as a System.Drawing.Color and converted to the WPF colour type when read.
 */
using System.Drawing;
using System.Xml.Serialization;

namespace TelleVel.Models.Helpers
{
    /// <summary>
    /// A range of values shown in a colour with a description (the coloured key/value list).
    /// A missing bound leaves the range open on that side.
    /// </summary>
    [Serializable]
    public class ColorRangeProperty : KeyValuePair
    {
        private string propertyType;
        private bool isControlEnabled;
        private int? minRange;
        private int? maxRange;
        private Color rangeColor;
        private string rangeDescription;
        private bool rangeIsBolded;

        public string PropertyType
        {
            get => propertyType;
            set => Set(ref propertyType, value);
        }

        public bool IsControlEnabled
        {
            get => isControlEnabled;
            set => Set(ref isControlEnabled, value);
        }

        public int? MinRange
        {
            get => minRange;
            set => Set(ref minRange, value);
        }

        public int? MaxRange
        {
            get => maxRange;
            set => Set(ref maxRange, value);
        }

        /// <summary>
        /// The attribute makes the XML serializer write the colour through the XmlColor type
        /// instead of Color itself.
        /// </summary>
        [XmlElement(Type = typeof(DataEntries.Helpers.XmlColor))]
        public Color RangeColor
        {
            get => rangeColor;
            set => Set(ref rangeColor, value);
        }

        /// <summary>
        /// Computed from rangeColor on each read, channel by channel, so there is nothing of its
        /// own to serialise.
        /// </summary>
        [XmlIgnore]
        public System.Windows.Media.Color WindowsMediaColor =>
            System.Windows.Media.Color.FromArgb(rangeColor.A, rangeColor.R, rangeColor.G, rangeColor.B);

        public string RangeDescription
        {
            get => rangeDescription;
            set => Set(ref rangeDescription, value);
        }

        public bool RangeIsBolded
        {
            get => rangeIsBolded;
            set => Set(ref rangeIsBolded, value);
        }
    }
}
