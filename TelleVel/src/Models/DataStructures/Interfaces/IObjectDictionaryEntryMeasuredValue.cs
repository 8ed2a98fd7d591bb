namespace TelleVel.Models.DataStructures.Interfaces
{
    /// <summary>
    /// A value of an object read at a time (ms since the start of a recording).
    /// </summary>
    public interface IObjectDictionaryEntryMeasuredValue : IMeasuredValue<double, double>
    {
    }
}
