namespace TelleVel.Tree.Interfaces
{
    using System;
    using System.Collections.Generic;

    public interface ITreeNode<T> : INode<T>
    {
        /// <summary>
        /// Parent of the node
        /// </summary>
        ITreeNode<T> Parent { get; set; }

        /// <summary>
        /// Siblings of this node
        /// </summary>
        IReadOnlyList<ITreeNode<T>> Siblings { get; }

        /// <summary>
        /// Path from the root to this node
        /// </summary>
        List<ITreeNode<T>> Path { get; }

        /// <summary>
        /// Gets the tree item with the specific index
        /// </summary>
        /// <param name="index">The index number of the object</param>
        /// <returns>The tree item with the specific index</returns>
        ITreeNode<T> this[int index] { get; }

        /// <summary>
        /// Adds an item to the structure
        /// </summary>
        /// <param name="node">Item itself</param>
        void AddTreeNode(ITreeNode<T> node);

        /// <summary>
        /// Inserts an item to the structure
        /// </summary>
        /// <param name="index">Specific index</param>
        /// <param name="node">Item itself</param>
        void InsertTreeNode(int index, ITreeNode<T> node);

        /// <summary>
        /// Move an item inside the tree
        /// <param name="sourceIndex">Index of the node</param>
        /// <param name="destIndex">New index of the node</param>     
        /// </summary>      
        void MoveTreeNode(int sourceIndex, int destIndex);

        /// <summary>
        /// Move an item inside the tree
        /// <param name="node">The tree node to move</param>
        /// <param name="destIndex">New index of the node</param>     
        /// </summary>      
        void MoveTreeNode(ITreeNode<T> node, int destIndex);

        /// <summary>
        /// Removes an item from the structure
        /// </summary>
        /// <param name="node">Item itself</param>
        void RemoveTreeNode(ITreeNode<T> node);

        /// <summary>
        /// Removes an item from the structure using the ID
        /// </summary>
        /// <param name="id">The id of the item</param>
        void RemoveTreeNode(Guid id);

        /// <summary>
        /// Removes the item with the specific index from the tree
        /// </summary>
        /// <param name="index">The index of the item</param>
        void RemoveTreeNode(int index);

        /// <summary>
        /// Gets a sibling by its id
        /// </summary>
        /// <param name="id">Sibling id</param>
        /// <returns>The sibling with this id, otherwise null</returns>
        ITreeNode<T> GetSiblingByID(Guid id);

        /// <summary>
        /// Gets a node from the tree using its identifier
        /// </summary>
        /// <param name="id">The id of the item</param>
        /// <returns>The item itself</returns>
        ITreeNode<T> GetByID(Guid id);

        List<ParentChildRelationshipEntity> GetChildrenRelationships(Guid structureID, Guid parentID);

        /// <summary>
        /// Tells the node that the id of a parent changed
        /// </summary>
        void ParentIDChange(Guid oldParentID, Guid newParentID);

        void RemoveSubscribers(bool outsideContextOnly);

        void Dispose();
    }
}
