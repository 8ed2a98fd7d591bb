/*
 * A system within a project that owns a device, a replaceable sampling context, a state and its
 * own oscilloscopes. Oscilloscopes can be created, deleted, pasted from the clipboard or imported
 * from a file.
 */
using TelleVel.Data;
using TelleVel.Models.DataEntries.Interfaces;
using TelleVel.Models.Interfaces;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using lanbenia.pnds.model.enums;
using TelleVel.Enums;

namespace TelleVel.Models.DataStructures.Interfaces
{
    public interface IZenneTraSystem:INamedUniqueData, IClipboardOperationalContainer,
        IPersistentObjectContainer, IClipboardOperational, IHardwareConnectivityHolder
    {
        IZenneTraProject ProjectOwner { get; }
        ISystemDevice SystemDevice { get; }
        /// <summary>
        /// The only settable member here, so the sampling context can be swapped without replacing
        /// the system.
        /// </summary>
        ISystemSamplingContext SamplingContext { get; set; }

        SystemState State { get; }

        ReadOnlyObservableCollection<KeyValuePair<object, string>> OtherSystemNamesAndCurrent { get; }

        //oscilloscopes- here are the defined oscilloscopes for this system - can be bound Unbound for other systems
        ReadOnlyObservableCollection<IOscilloscope> Oscilloscopes { get; }
        IOscilloscope CreateOscilloscope();
        void DeleteOscilloscope(IOscilloscope oscilloscope);

        /// <summary>
        /// Paste and import each return the new oscilloscope, while the availability check returns
        /// a bool.
        /// </summary>
        bool IsOscilloscopeClipboardObjectAvailable(); //for IClipboardOperational<IOscilloscope>
        IOscilloscope PasteOscilloscope(); //for IClipboardOperational<IOscilloscope>
        IOscilloscope ImportOscilloscope(string fileName); //for IOscilloscopeStorage

    }

}
