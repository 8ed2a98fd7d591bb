/*
 * Project holding systems, their names as key and name pairs, and oscilloscopes, which it can
 * create and delete.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using TelleVel.Models.Interfaces;
using TelleVel.Models.DataEntries.Interfaces;

namespace TelleVel.Models.DataStructures.Interfaces
{
    public interface IZenneTraProject : INamedUniqueData, IClipboardOperationalContainer, IPersistentObjectContainer
    {
        IEnumerable<IZenneTraSystem> SystemsEnumerable { get; }

        ReadOnlyObservableCollection<KeyValuePair<object, string>> SystemNames { get; }
       
        ReadOnlyObservableCollection<IOscilloscope> Oscilloscopes { get; }

        IOscilloscope CreateOscilloscope();
        void DeleteOscilloscope(IOscilloscope oscilloscope);
    }
}
