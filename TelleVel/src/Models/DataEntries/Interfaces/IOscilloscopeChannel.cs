using System;
using TelleVel.Models.DataStructures.Interfaces;
using TelleVel.Models.Interfaces;
using lanbenia.pnds.model.enums;
using System.Collections.ObjectModel;

namespace TelleVel.Models.DataEntries.Interfaces
{
    //ackward Interfaces links: IOscilloscope - IOscilloscopeChannel
    public interface IOscilloscopeChannel : IPropertyChangedPublisher, IObjectDictionaryElement, ISelfValidateData
    {
        bool Enabled {get; set;}
        Guid SystemID { get; }
        OscilloscopeChannelBinding Binding { get; }
        Guid BindedToChannelID { get; }
        bool AutoScaling { get; }
        int MinYAxis { get; }
        int MaxYAxis { get; }
        System.Windows.Media.Color Color { get; } //the curve color
 
        //computed, based on the sorted channels and grouped by binded end enabled
        IOscilloscope Oscilloscope { get; }
        uint RowNumber { get; }
        IZenneTraSystem ChannelSystem { get; }
        string ChannelSystemName { get; }
        string ChannelName {get;}
        string ChannelOD { get; }
        sbyte ViewIndex { get; }
        int AscentYAxis { get; }
        int DescentYAxis { get; }

        bool HaveCollectedData { get; }

        //the channel data - to be displayed - not saved in the oscilloscope file
        IObservableSampledValuesCollection ActiveCurve { get; }

        //the channel data - to be displayed - not saved in the oscilloscope file
        ReadOnlyObservableCollection<ISampledValuesCollection> CurvesHistory { get; }

        void HandleSamplingContextRunningStateChanged(bool samplingContextRunningState);

        void ProcessSampledData(ISampledObjectDictionaryElement sampledData);

        void ClearCollectedData();
    }

    //interface for sampled data - used for model functions
    public interface ISampledObjectDictionaryElement : IObjectDictionaryEntryMeasuredValue
    {
        IOscilloscopeChannel OscilloscopeChannel {get;}
        ulong SamplerIteration { get; }
    }
}
