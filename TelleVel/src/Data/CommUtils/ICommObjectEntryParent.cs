/*
 * Exposes a queued flag and a shared lock object to comm entries.
 */
namespace TelleVel.Data.CommUtils
{
    public interface ICommObjectEntryParent
    {
        bool IsQueued { get; }
        object Lock { get; }
    }
}
