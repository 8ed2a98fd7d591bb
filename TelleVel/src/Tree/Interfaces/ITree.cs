namespace TelleVel.Tree.Interfaces
{
    using System.Collections.Generic;

    public interface ITree<T> : ITreeNode<T>, INode<T>, IDataStructure<T>
    {
        /// <summary>
        /// Gets the structure level of a item
        /// </summary>
        /// <param name="node">The item</param>
        /// <param name="root">The root item</param>
        /// <returns>The structure level as a list which one contains all items until the root item</returns>
        IReadOnlyCollection<ITreeNode<T>> GetPath(ITreeNode<T> node, ITreeNode<T> root = null);

        IReadOnlyCollection<ITreeNode<T>> GetAllTreeNodesFromLevel(int level, ITreeNode<T> root = null);

        List<ParentChildRelationshipEntity> GetRelationships();

        /// <summary>
        /// Relocates an item in the structure to another item
        /// </summary>
        /// <param name="node">Item to relocate</param>
        /// <param name="newParent">The new parent item of the item</param>
        void RelocateNode(ITreeNode<T> node, ITreeNode<T> newParent);
    }
}
