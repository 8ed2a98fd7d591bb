using TelleVel.Models.DataStructures.Interfaces;

namespace TelleVel.Models.DataStructures
{
    /// <summary>
    /// A value of an object and the time it was read at.
    /// </summary>
    public class ObjectDictionaryEntryMeasuredValue : IObjectDictionaryEntryMeasuredValue
    {
        public ObjectDictionaryEntryMeasuredValue(double time, double value)
        {
            Time = time;
            Value = value;
        }

        public double Time { get; }

        public double Value { get; }
    }
}
