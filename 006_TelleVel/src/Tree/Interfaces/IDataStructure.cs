using TelleVel.Models.Interfaces;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TelleVel.Tree.Interfaces
{
    public interface IDataStructure<T> : INode<T>
    {
        void AddNode(INode<T> node);
        void AddNode(INode<T> parent, INode<T> node);
        void RemoveNode(INode<T> node);
        void RemoveNode(INode<T> parent, INode<T> node);

        ObservableCollection<INode<T>> GetAllNodes();

        void BuildStructure(List<INode<T>> items, List<ParentChildRelationshipEntity> relations);

    }
}
