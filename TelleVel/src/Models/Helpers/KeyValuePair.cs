/*
 * A key and string value that report their own changes, which the property grids bind to. The
 * XmlInclude list lets the XML serializer read and write the derived types wherever a member is
 * declared as KeyValuePair. Each subclass adds a PropertyType string, and some add enabled and
 * read-only flags. Every setter funnels through Set. Clone copies the whole object but leaves the
 * copy without listeners. Only the combo-box variant overrides Clone, to copy its list of items.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace TelleVel.Models.Helpers
{
    /// <summary>
    /// A named string value: the attributes and properties of the project items, shown in the
    /// property grids. The derived classes tell the grid which control edits the value.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(ButtonPropertyKeyValuePair))]
    [XmlInclude(typeof(CheckBoxPropertyKeyValuePair))]
    [XmlInclude(typeof(ComboBoxPropertyKeyValuePair))]
    [XmlInclude(typeof(DateTimePropertyKeyValuePair))]
    [XmlInclude(typeof(TextBoxPropertyKeyValuePair))]
    [XmlInclude(typeof(ColorRangeProperty))]
    public class KeyValuePair : INotifyPropertyChanged
    {
        private string key;
        private string value;

        /// <summary>
        /// The XML serializer needs a parameterless constructor to create instances when reading.
        /// </summary>
        public KeyValuePair()
        {
        }

        /// <summary>
        /// Assigns the fields directly, so no PropertyChanged is raised during construction.
        /// </summary>
        public KeyValuePair(string key, string value)
        {
            this.key = key;
            this.value = value;
        }

        /// <summary>
        /// Marks the event's backing field so binary serialization does not carry the subscribed
        /// handlers along with the object.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public string Key
        {
            get => key;
            set => Set(ref key, value);
        }

        public string Value
        {
            get => value;
            // this.value names the field, because inside the setter a bare value is the incoming
            // argument.
            set => Set(ref this.value, value);
        }

        /// <summary>
        /// MemberwiseClone is shallow, so reference-typed fields end up shared between the original
        /// and the copy.
        /// </summary>
        public virtual object Clone()
        {
            var clone = (KeyValuePair)MemberwiseClone();
            // The copied delegate would still point at the original's subscribers, so it is
            // cleared and edits to the clone notify no one.
            clone.PropertyChanged = null;
            return clone;
        }

        /// <summary>
        /// For example, a pair with key "Gain" and value "5" prints as "Gain: 5".
        /// </summary>
        public override string ToString() => $"{Key}: {Value}";

        /// <summary>
        /// Uses the default equality comparer, so a List field compares by reference. Assigning the
        /// same list instance raises nothing. CallerMemberName fills in the calling property's
        /// name.
        /// </summary>
        protected void Set<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, newValue)) return;
            field = newValue;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>A property edited by a button (the grid shows a button that opens its editor).</summary>
    [Serializable]
    public class ButtonPropertyKeyValuePair : KeyValuePair
    {
        private string propertyType;

        public string PropertyType
        {
            get => propertyType;
            set => Set(ref propertyType, value);
        }
    }

    [Serializable]
    public class CheckBoxPropertyKeyValuePair : KeyValuePair
    {
        private string propertyType;

        public string PropertyType
        {
            get => propertyType;
            set => Set(ref propertyType, value);
        }
    }

    [Serializable]
    public class ComboBoxPropertyKeyValuePair : KeyValuePair
    {
        private string propertyType;
        /// <summary>
        /// Starts as an empty list, but the setter accepts null.
        /// </summary>
        private List<string> propertyValue = new List<string>();
        private bool isControlEnabled;

        public string PropertyType
        {
            get => propertyType;
            set => Set(ref propertyType, value);
        }

        /// <summary>The items the combo box offers.</summary>
        public List<string> PropertyValue
        {
            get => propertyValue;
            set => Set(ref propertyValue, value);
        }

        public bool IsControlEnabled
        {
            get => isControlEnabled;
            set => Set(ref isControlEnabled, value);
        }

        public override object Clone()
        {
            var clone = (ComboBoxPropertyKeyValuePair)base.Clone();
            // A new list, so adding or removing items on the clone leaves the original's items
            // unchanged; a null list stays null.
            clone.propertyValue = propertyValue == null ? null : new List<string>(propertyValue);
            return clone;
        }
    }

    [Serializable]
    public class DateTimePropertyKeyValuePair : KeyValuePair
    {
        private string propertyType;

        public string PropertyType
        {
            get => propertyType;
            set => Set(ref propertyType, value);
        }
    }

    [Serializable]
    public class TextBoxPropertyKeyValuePair : KeyValuePair
    {
        private string propertyType;
        private bool isControlEnabled;
        private bool isControlReadOnly;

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

        public bool IsControlReadOnly
        {
            get => isControlReadOnly;
            set => Set(ref isControlReadOnly, value);
        }
    }
}
