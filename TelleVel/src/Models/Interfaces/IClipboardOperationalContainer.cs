/*
 * Container whose clipboard checks and paste are keyed by the contained object's Type, so one
 * container serves several kinds.
 */
using System;

namespace TelleVel.Models.Interfaces
{
    public interface IClipboardOperationalContainer : IObjectsContainer
    {
        bool IsContainerOfClipboardOperational(Type clipboardOperationalType); 
        bool IsClipboardObjectAvailable(Type clipboardOperationalType);
        IClipboardOperational PasteFromClipboard(Type clipboardOperationalType);

    }
}
