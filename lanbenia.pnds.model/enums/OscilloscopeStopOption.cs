/*
 * Choices for what ends an oscilloscope recording: a duration, full sample buffers, a stop
 * trigger, the user or the motion test; each Description holds its display text.
 */
using System.ComponentModel;

namespace lanbenia.pnds.model.enums
{
    /// <summary>
    /// How an oscilloscope recording stops.
    /// </summary>
    public enum OscilloscopeStopOption
    {
        [Description("After duration")]
        Duration,

        [Description("When the sample buffers are full")]
        BuffersLimit,

        [Description("On stop trigger")]
        EnableStopTrigger,

        [Description("Manually")]
        Manual,

        [Description("With the motion test")]
        MotionTest
    }
}
