/*
 * Turns one oscilloscope sample into a measured object-dictionary value. It keeps the source
 * channel and sampler iteration, and sign-extends the raw sample by the channel's value type
 * before passing the collect time and the value to the base constructor.
 */
using DeviceObjectDictionary;
using Nlc;
using ObjectEntryDataType = DeviceObjectDictionary.ObjectEntryDataType;
using TelleVel.Models.DataEntries.Interfaces;
using TelleVel.Models.DataStructures;


namespace TelleVel.Models
{
    public class SampledObjectDictionaryElement : ObjectDictionaryEntryMeasuredValue, ISampledObjectDictionaryElement
    {
        public SampledObjectDictionaryElement(IOscilloscopeChannel oscilloscopeChannel, ulong samplerIteration, SampledValue sampledValue) :
            base(sampledValue.collectTimeMsec, ExpandToLong(sampledValue.value, oscilloscopeChannel.ValueType))
        {
            OscilloscopeChannel = oscilloscopeChannel;
            SamplerIteration = samplerIteration;
        }

        public IOscilloscopeChannel OscilloscopeChannel { get; }
        public ulong SamplerIteration { get; }

        /// <summary>
        /// Treats value as an unsigned bit pattern of the type's width. A value in the upper half
        /// of that range has its sign bit set, so it is ORed with ones above the width. Example for
        /// I8: 255 is above 127 and at most 255, so 0xFF | 0xFFFF_FFFF_FFFF_FF00 gives -1, while
        /// 127 stays 127. Other types, negative values and values too wide for the type pass
        /// through unchanged.
        /// </summary>
        private static long ExpandToLong(long value, ObjectEntryDataType dataType)
        {
            ulong signExpanded = 0;
            switch (dataType)
            {
                case ObjectEntryDataType.I8:
                    if (value <= byte.MaxValue && value > sbyte.MaxValue)
                    {
                        signExpanded = 0xFFFF_FFFF_FFFF_FF00;
                    }
                    break;
                case ObjectEntryDataType.I16:
                    if (value <= UInt16.MaxValue && value > Int16.MaxValue)
                    {
                        signExpanded = 0xFFFF_FFFF_FFFF_0000;
                    }
                    break;
                case ObjectEntryDataType.I32:
                    if (value <= UInt32.MaxValue && value > Int32.MaxValue)
                    {
                        signExpanded = 0xFFFF_FFFF_0000_0000;
                    }
                    break;
                default:
                    break;
            }
            if (signExpanded != 0)
            {
                ulong temp = (ulong)value | signExpanded;
                value = (long)temp;
            }
            return value;
        }
    }
}
