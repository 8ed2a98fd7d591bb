using System.Collections.Specialized;
using TelleVel.Models.DataStructures.Interfaces;

namespace TelleVel.Models.DataEntries.Interfaces
{
    /// <summary>
    /// A curve that tells its listeners (the oscilloscope view) of each value added.
    /// </summary>
    public interface IObservableSampledValuesCollection : ISampledValuesCollection, INotifyCollectionChanged
    {
    }
}
