/*
 * Choices for what begins an oscilloscope recording; each Description attribute holds the display
 * text of its choice.
 */
using System.ComponentModel;

namespace lanbenia.pnds.model.enums
{
    /// <summary>
    /// How an oscilloscope recording starts.
    /// </summary>
    public enum OscilloscopeStartOption
    {
        [Description("Immediately")]
        Immediate,

        [Description("On start trigger")]
        StartTrigger,

        [Description("On motion test step")]
        MotionTest
    }
}
