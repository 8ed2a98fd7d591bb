namespace lanbenia.pnds.model.enums
{
    /// <summary>
    /// State of the oscilloscope recording.
    /// </summary>
    public enum OscilloscopeServiceState
    {
        /// <summary>No recording runs.</summary>
        Idle,

        /// <summary>The recording is being set up and waits for its start.</summary>
        Starting,

        /// <summary>Samples are being recorded.</summary>
        Acquiring
    }
}
