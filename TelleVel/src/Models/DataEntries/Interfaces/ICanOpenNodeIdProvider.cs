/*
 * Node ID provider with listener subscription; each listener supplies the Action that is held as
 * its change action.
 */
using System;

namespace TelleVel.Models.DataEntries.Interfaces
{
    internal interface ICanOpenNodeIdProvider
    {
        byte CanOpenNodeId { get;}

        void Subscribe(ICanOpenNodeIdChangeListiner listiner);
        void Unsubscribe(ICanOpenNodeIdChangeListiner listiner);

    }

    internal interface ICanOpenNodeIdChangeListiner
    {
        Action CanOpenNodeIdChangeAction { get; }
    }
}
