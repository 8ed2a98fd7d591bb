/*
 * Carries a Guid ID that can be set, reset or notified of change.
 */
using System;

namespace TelleVel.Models.Interfaces
{
    public interface IUniqueData
    {
        Guid ID { get; }
        void SetID(Guid newID);
        void ResetID();
        void UniqueIDChanged(Guid previousID);
    }
}
