using System.ComponentModel;

namespace lanbenia.pnds.model.enums
{
    /// <summary>
    /// Number of recorded curves drawn on top of each other; the value minus one is the number of past curves kept.
    /// </summary>
    public enum OscilloscopeOverlap : sbyte
    {
        [Description("1 curve")]
        Copy = 1,

        [Description("2 curves")]
        Copies2 = 2,

        [Description("3 curves")]
        Copies3 = 3,

        [Description("4 curves")]
        Copies4 = 4,

        [Description("5 curves")]
        Copies5 = 5
    }
}
