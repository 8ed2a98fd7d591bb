namespace TelleVel.Tree.Interfaces
{
    using System.Collections.Generic;

    public interface ITree : ITreeNode, INode, IDataStructure
    {
        /// <summary>
        /// Gets the structure level of a item
        /// </summary>
        /// <param name="node">The item</param>
        /// <param name="root">The root item</param>
        /// <returns>The structure level as a list which one contains all items until the root item</returns>
        ICollection<ITreeNode> GetPath(ITreeNode node, ITreeNode root = null);

        ICollection<ITreeNode> GetAllTreeNodesFromLevel(int level, ITreeNode root = null);

        List<ParentChildRelationshipEntity> GetRelationships();

        /// <summary>
        /// Relocates an item in the structure to another item
        /// </summary>
        /// <param name="node">Item to relocate</param>
        /// <param name="newParent">The new parent item of the item</param>
        void RelocateNode(ITreeNode node, ITreeNode newParent);
    }
}
