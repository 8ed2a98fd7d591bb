/*
 * Lists the conditions that start or stop oscilloscope sampling. Values are stored as a byte,
 * serialized by number and shown through Description text.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace TelleVel.Enums
{
    /// <summary>
    /// Each XmlEnum name is the member's number as text, so XML holds "21" for ValueGreater;
    /// changing a number breaks stored files.
    /// </summary>
    [Serializable]
    public enum OscilloscopeTriggerCondition : byte
    {
        /// <summary>
        /// Only Never lacks a Description; values 2 to 15 have no member.
        /// </summary>
        [XmlEnum("0")]
        Never = 0,

        [Description("Immediate")]
        [XmlEnum("1")]
        Immediate = 1,

        [Description("Bit Set")]
        [XmlEnum("16")]
        BitSet = 16,

        [Description("Bit Clear")]
        [XmlEnum("17")]
        BitClear = 17,

        [Description("Bit Raising")]
        [XmlEnum("18")]
        BitRaising = 18,

        [Description("Bit Falling")]
        [XmlEnum("19")]
        BitFalling = 19,

        [Description("Bit Change")]
        [XmlEnum("20")]
        BitToggle = 20,

        [Description("Value >")]
        [XmlEnum("21")]
        ValueGreater = 21,

        [Description("Value >=")]
        [XmlEnum("22")]
        ValueGreaterOrEqual = 22,

        [Description("Value <")]
        [XmlEnum("23")]
        ValueSmaller = 23,

        [Description("Value <=")]
        [XmlEnum("24")]
        ValueSmallerOrEqual = 24,

        [Description("Value =")]
        [XmlEnum("25")]
        ValueEquals = 25,

        [Description("Value <>")]
        [XmlEnum("26")]
        ValueNotEquals = 26,
        
        [Description("One Edge")]
        [XmlEnum("27")]
        OneEdge = 27,

        [Description("Multi Edge")]
        [XmlEnum("28")]
        MultiEdge = 28
    }
}
