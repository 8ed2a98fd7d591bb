using System.Collections.Generic;
using TelleVel.Models.Interfaces;
using lanbenia.pnds.model.enums;
using lanbenia.pnds.model.data.comm;
using TelleVel.Models.DataStructures.Interfaces;
using TelleVel.Enums;
using System.Collections.ObjectModel;

namespace TelleVel.Models.DataEntries.Interfaces
{
    public interface IOscilloscope : IPropertyChangedPublisher, INamedUniqueData, IClipboardOperational, IPersistentObject, ISelfValidateData
    {
        ushort Interval { get; }
        bool Realtime { get; }
        OscilloscopeStartOption StartOption { get; }
        OscilloscopeTriggerCondition StartTriggerCondition { get; }
        ODAddress StartTriggerAddress { get; }
        long StartTriggerValue { get; }
        OscilloscopeStopOption StopOption { get; }
        OscilloscopeTriggerCondition StopTriggerCondition { get; }
        ODAddress StopTriggerAddress { get; }
        long StopTriggerValue { get; }
        uint Duration { get; }
        bool Repetitive { get; }
        OscilloscopeOverlap Overlap { get; }

        //runing state
        bool Active { get; set; } //do not save togheter with the data - runin state

        string FullName { get; }

        //holds a reference to the systems owning the oscilloscopes - for all other systems oscilloscopes refering to this system

        IZenneTraProject ProjectOwner { get; }
        IZenneTraSystem SystemOwner { get; }

        //computes the number of samples based on interval and duration
        uint NumberOfSamples {get;}

        //computes the number of samples based on interval and duration and the number of views - row count
        uint NumberOfSampleBuffers {get;}

        //computes the number of views base on the oscilloscope settings and channels
        byte NumberOfViews { get; }

        //tells if the duration will terminate the sampling
        bool UsingDuration {get;}

        //tells if the number of buffers will terminate the sampling
        bool UsingBuffersLimit {get;}

        //if we have condition for the start trigger
        bool UsingStartTrigger {get;}

        //if the bit operation is used
        bool UsingStartTriggerBitwise {get;}

        //if we have condition for the stop trigger
        bool UsingStopTrigger {get;}

        //if the bit operation is used
        bool UsingStopTriggerBitwise {get;}

        bool RepetitionAllowed { get; }

        bool OverlapAllowed { get; }

        bool HaveCollectedData { get; }

        IEnumerable<IOscilloscopeChannel> AllChannels {get;}

        IEnumerable<IOscilloscopeChannel> EnabledChannels {get;}

        void AddChannels(IEnumerable<IObjectDictionaryElement> objectDictionaryElements);
        void RemoveChannels(IEnumerable<IOscilloscopeChannel> oscilloscopeChannels);

        void PostBindChannelToAnother(IOscilloscopeChannel oscilloscopeChannel);

        void SetInteractiveBindChannelToAnotherHandler(InteractiveBindChannelToAnother handler);
        void SetInteractiveNoOtherUnboundChannelsHandler(InteractiveNoOtherUnboundChannels handler);


        void ClearCollectedData();

        ReadOnlyObservableCollection<KeyValuePair<object, string>> GetOtherSystemNamesAndCurrent();

        // delegates - interactive requests
        public delegate IOscilloscopeChannel InteractiveBindChannelToAnother(IOscilloscopeChannel oscilloscopeChannel);
        public delegate void InteractiveNoOtherUnboundChannels();
    }
}
