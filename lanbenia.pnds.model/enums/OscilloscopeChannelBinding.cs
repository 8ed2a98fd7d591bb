using System.ComponentModel;

namespace lanbenia.pnds.model.enums
{
    /// <summary>
    /// Where an oscilloscope channel draws its data: one of the views (view index = value - 1) or the view of another channel.
    /// </summary>
    public enum OscilloscopeChannelBinding
    {
        [Description("View 1")]
        View0 = 1,

        [Description("View 2")]
        View1 = 2,

        [Description("View 3")]
        View2 = 3,

        [Description("With channel")]
        BindedToChannel,

        [Description("With another channel...")]
        BindToAnotherChannel
    }
}
