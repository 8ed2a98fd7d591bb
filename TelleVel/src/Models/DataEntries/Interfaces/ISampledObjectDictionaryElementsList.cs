namespace TelleVel.Models.DataEntries.Interfaces
{
    //note this are not thread safe they are created localy ...
    public interface ISampledObjectDictionaryElementsList
    {
         ulong SamplerIteration { get; }
         int Count { get; }
         ISampledObjectDictionaryElement this[int index] { get; }
    }
}
