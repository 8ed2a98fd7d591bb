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

    public interface INode
    {
        /// <summary>
        /// Id of the item
        /// </summary>
        Guid ID
        {
            get;
            set;
        }

        /// <summary>
        /// Id of the real node object in the DB
        /// </summary>
        Guid OwnerID
        {
            get;
        }

        /// <summary>
        /// MEthod to set the owner node id
        /// </summary>
        /// <param name="ownerID">The owner node id</param>
        void SetOwnerID(Guid ownerID);
    }
}
