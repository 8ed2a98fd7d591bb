/*
 * One device parameter, addressed by Index and SubIndex. It carries its group, value, limits and
 * data type as strings, with Visible and Enabled stored as ints.
 */
namespace TelleVel.Models
{
    public class Parameter : IEntry
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor to rebuild Parameter entries from
        /// XML.
        /// </summary>
        public Parameter()
        {
        }

        /// <summary>
        /// The argument order differs from the assignment order: datatype comes last here but is
        /// stored right after Value. NewValue and Active are not set and keep null and false.
        /// </summary>
        public Parameter(string group, string name, string index, string subindex, string value, string min, string max, int visible, int enabled, string control, string datatype)
        {
            Group = group;
            Name = name;
            Index = index;
            SubIndex = subindex;
            Value = value;
            DataType = datatype;
            Min = min;
            Max = max;
            Visible = visible;
            Enabled = enabled;
            Control = control;
        }

        public string Group
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string Index
        {
            get;
            set;
        }

        public string SubIndex
        {
            get;
            set;
        }

        public string Value
        {
            get;
            set;
        }

        public string DataType
        {
            get;
            set;
        }

        public string Min
        {
            get;
            set;
        }

        public string Max
        {
            get;
            set;
        }

        /// <summary>
        /// Visible and Enabled are ints, not bools, and the constructor copies them without range
        /// checks.
        /// </summary>
        public int Visible
        {
            get;
            set;
        }

        public int Enabled
        {
            get;
            set;
        }

        public string Control
        {
            get;
            set;
        }

        /// <summary>
        /// Held apart from Value, and neither constructor sets it.
        /// </summary>
        public string NewValue
        {
            get; set;
        }
        public bool Active { get; set; }
    }
}
