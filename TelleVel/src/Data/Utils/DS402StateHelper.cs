/*
 * Maps a CiA 402 status word onto a power state in two masked passes. The first pass uses mask
 * 0x4F, and the second also keeps bit 0x20, which the remaining states need.
 */
namespace TelleVel.Data.Utils
{
    public static class DS402StateHelper
    {
        /// <summary>
        /// Decodes the power state from a CiA 402 status word (0x6041) by its state bits.
        /// </summary>
        public static DS402State DecodeStatusWord(ushort statusWord)
        {
            // For example, 0x0250 & 0x4F = 0x40 gives SwitchOnDisabled.
            switch (statusWord & 0x4F)
            {
                case 0x00:
                    return DS402State.NotReadyToSwitchOn;
                case 0x40:
                    return DS402State.SwitchOnDisabled;
                case 0x0F:
                    return DS402State.FaultReactionActive;
                case 0x08:
                    return DS402State.Fault;
            }
            // For example, 0x0637 misses the first switch (0x07) but gives 0x27 here, which is
            // OperationEnabled; any word left unmatched is Unknown.
            switch (statusWord & 0x6F)
            {
                case 0x21:
                    return DS402State.ReadyToSwitchOn;
                case 0x23:
                    return DS402State.SwitchenOn;
                case 0x27:
                    return DS402State.OperationEnabled;
                case 0x07:
                    return DS402State.QuickStopActive;
                default:
                    return DS402State.Unknown;
            }
        }
    }
}
