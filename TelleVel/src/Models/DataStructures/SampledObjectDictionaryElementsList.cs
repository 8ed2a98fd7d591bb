/*
 * Collects the sampled elements of one sampler iteration. The constructor fixes the iteration
 * number, and CreateElement stamps each new element with that number and appends it. Count and the
 * indexer then expose the elements read-only, in the order they were added.
 */
using TelleVel.Models.DataEntries.Interfaces;
using TelleVel.Models.DataStructures;
using Nlc;
using System.Collections.Generic;

namespace TelleVel.Models.DataStructures
{
    public class SampledObjectDictionaryElementsList : ISampledObjectDictionaryElementsList
    {
        private readonly List<SampledObjectDictionaryElement> _list;
        public ulong SamplerIteration { get; }

        public int Count
        {
            get => _list.Count;
        }

        public ISampledObjectDictionaryElement this[int index]
        {
            // An index outside 0..Count-1 makes the underlying List throw
            // ArgumentOutOfRangeException; no bounds check is done here.
            get => _list[index];
        }

        public SampledObjectDictionaryElementsList(ulong samplerIteration)
        {
            SamplerIteration = samplerIteration;
            _list = new List<SampledObjectDictionaryElement>();
        }

        public void CreateElement(
            IOscilloscopeChannel oscilloscopeChannel,
            SampledValue sampledValue)
        {
            var element =
                new SampledObjectDictionaryElement(oscilloscopeChannel, SamplerIteration, sampledValue);

            _list.Add(element);
        }
    }
}
