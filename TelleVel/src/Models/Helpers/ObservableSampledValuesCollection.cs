/*
 * Collects the measured values of one sampler iteration in a private list that only grows. Add
 * appends a value, raises a CollectionChanged Add event with the value's index, then reports a
 * change to Count. Enumeration reads the list directly.
 */
using System.Collections;
using System.Collections.Specialized;
using TelleVel.Models.DataEntries.Interfaces;
using TelleVel.Models.DataStructures.Interfaces;

namespace TelleVel.Models.Helpers
{
    /// <summary>
    /// The values of a channel sampled in one run of the sampler (one curve), telling its
    /// listeners of each value added.
    /// </summary>
    public class ObservableSampledValuesCollection : PropertyChangedPublisher, IObservableSampledValuesCollection
    {
        private readonly List<IObjectDictionaryEntryMeasuredValue> values = new List<IObjectDictionaryEntryMeasuredValue>();

        public ObservableSampledValuesCollection(ulong samplerIteration)
        {
            SamplerIteration = samplerIteration;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public ulong SamplerIteration { get; }

        public int Count => values.Count;

        public void Add(ISampledObjectDictionaryElement value)
        {
            values.Add(value);
            // The index is that of the value just appended: the first Add reports index 0.
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, value, values.Count - 1));
            RaisePropertyChanged(nameof(Count));
        }

        public override void RemoveSubscribers(bool outsideContextOnly)
        {
            // Drops every CollectionChanged handler whatever outsideContextOnly says, then lets
            // the base class handle its own subscribers.
            CollectionChanged = null;
            base.RemoveSubscribers(outsideContextOnly);
        }

        /// <summary>
        /// Hands out the list's own enumerator, so an Add during enumeration makes it throw
        /// InvalidOperationException.
        /// </summary>
        public IEnumerator<IObjectDictionaryEntryMeasuredValue> GetEnumerator() => values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => values.GetEnumerator();
    }
}
