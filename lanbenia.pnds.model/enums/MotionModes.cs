using System;

namespace lanbenia.pnds.model.enums
{
    /// <summary>
    /// Bits of the supported drive modes object (0x6502): bit n stands for the mode of operation n + 1.
    /// </summary>
    [Flags]
    public enum MotionModes : byte
    {
        /// <summary>Profile position mode (mode 1).</summary>
        PositionAbsolute = 0x01,

        /// <summary>Profile velocity mode (mode 3).</summary>
        Speed = 0x04,

        /// <summary>Profile torque mode (mode 4).</summary>
        Torq = 0x08
    }
}
