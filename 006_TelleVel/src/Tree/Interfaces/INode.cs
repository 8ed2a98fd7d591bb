using TelleVel.Models.Interfaces;
using System;
using System.ComponentModel;

namespace TelleVel.Tree.Interfaces
{
    public interface INode<T> : IUniqueData, IErrorWarningReporter, INotifyPropertyChanged
    {
        Guid OwnerID { get; }

        void SetOwnerID(Guid ownerID); 
    }
}
