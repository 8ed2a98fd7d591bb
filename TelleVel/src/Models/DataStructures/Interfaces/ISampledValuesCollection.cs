using System.Collections.Generic;

namespace TelleVel.Models.DataStructures.Interfaces
{
    //note - objects implementing this interface should be indexed by SamplerIteration property !!!
    //and the amount of objects should be inmutable and equal -SamplerIteration (from different systems)
    public interface ISampledValuesCollection : IReadOnlyCollection<IObjectDictionaryEntryMeasuredValue>
    {
        ulong SamplerIteration { get; }
    }
}
