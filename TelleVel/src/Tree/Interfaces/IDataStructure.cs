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

    public interface IDataStructure : INode
    {
        /// <summary>
        /// Adds an item to the structure
        /// </summary>
        /// <param name="node">Item itself</param>
        void AddNode(INode node);

        /// <summary>
        /// Adds an item to the structure in a parent item
        /// </summary>
        /// <param name="parent">The parent item</param>
        /// <param name="node">The item itself</param>
        void AddNode(INode parent, INode node);

        /// <summary>
        /// Removes an item from the structure
        /// </summary>
        /// <param name="node">Item itself</param>
        void RemoveNode(INode node);

        /// <summary>
        /// Removes an item from the structure in a parent item
        /// </summary>
        /// <param name="parent">The parent item </param>
        /// <param name="node">The item itself</param>
        void RemoveNode(INode parent, INode node);

        /// <summary>
        /// Gets all items in a structure
        /// </summary>
        /// <returns>The structure as an openly accesible list</returns>
        ObservableCollection<INode> GetAllNodes();
        void BuildStructure(List<INode> items, List<ParentChildRelationshipEntity> relations);
    }
}
