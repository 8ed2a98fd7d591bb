using System;
using System.Collections.Generic;
using System.Globalization;
using TelleVel.Models.Enums;

namespace TelleVel.Models.NanoJ
{
    /// <summary>
    /// A variable of a NanoJ program that the user sets: the object it is written to before the
    /// program runs, how it is shown, and its value as text (hexadecimal for NG_8Din).
    /// </summary>
    public class NanoJVariable
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public NanoJVisualComponents ControlType { get; set; }

        public ushort Index { get; set; }

        public byte SubIndex { get; set; }

        public string Value { get; set; }

        public List<NanoJEnumValue> AllowedValues { get; set; } = new List<NanoJEnumValue>();

        /// <summary>0 hides the control.</summary>
        public int Visible { get; set; } = 1;

        /// <summary>0 makes the control read-only.</summary>
        public int Enabled { get; set; } = 1;

        /// <summary>The value as it is written to the device.</summary>
        public int GetValueAsInt()
        {
            return ControlType == NanoJVisualComponents.NG_8Din
                ? Convert.ToInt32(Value, 16)
                : int.Parse(Value, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>One of the values a NG_CombBox variable allows, with the name shown for it.</summary>
    public class NanoJEnumValue
    {
        public string Value { get; set; }

        public string Name { get; set; }
    }

    /// <summary>A group of NanoJ variables, shown as one expandable group.</summary>
    public class NanoJVariableArray
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public bool IsExpanded { get; set; } = true;

        public List<NanoJVariable> Variables { get; set; } = new List<NanoJVariable>();
    }
}
