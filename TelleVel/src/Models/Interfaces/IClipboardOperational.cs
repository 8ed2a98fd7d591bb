/*
 * Object that can copy itself to the clipboard, reporting success.
 */
namespace TelleVel.Models.Interfaces
{
    public interface IClipboardOperational : IContainedObject
    {
        bool CopyToClipboard();
    }
}
