// Stand-in for the GongSolutions.Wpf.DragDrop library (not served by a package registry), written for
// this project from its callers: the drop target, drop and drag descriptions that TelleVel's project
// tree reads.
using System;
using System.Collections;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// A drop handler: DragOver decides Effects and DropTargetAdorner, Drop does the change.
    /// </summary>
    public interface IDropTarget
    {
        void DragEnter(IDropInfo dropInfo);

        void DragOver(IDropInfo dropInfo);

        void DragLeave(IDropInfo dropInfo);

        void Drop(IDropInfo dropInfo);
    }

    /// <summary>
    /// Where the mouse stands on the target item: on its upper or lower part, or on its centre
    /// (a drop into the item's own children).
    /// </summary>
    [Flags]
    public enum RelativeInsertPosition
    {
        None = 0,
        BeforeTargetItem = 1,
        AfterTargetItem = 2,
        TargetItemCenter = 4
    }

    /// <summary>
    /// The drag as it started on the source: the item under the mouse and the collection holding it.
    /// </summary>
    public interface IDragInfo
    {
        object Data { get; }

        object SourceItem { get; }

        IEnumerable SourceCollection { get; }

        UIElement VisualSourceItem { get; }

        /// <summary>The key state that asks for a copy instead of a move; none by default.</summary>
        DragDropKeyStates DragDropCopyKeyState { get; }
    }

    /// <summary>
    /// One drag-over or drop on a target ItemsControl.
    /// </summary>
    public interface IDropInfo
    {
        /// <summary>The dragged item, or the raw IDataObject for a drag from outside.</summary>
        object Data { get; }

        /// <summary>Null for a drag that did not start on a drag source of this library.</summary>
        IDragInfo DragInfo { get; }

        bool IsSameDragDropContextAsSource { get; }

        DragDropKeyStates KeyStates { get; }

        UIElement VisualTarget { get; }

        UIElement VisualTargetItem { get; }

        object TargetItem { get; }

        IEnumerable TargetCollection { get; }

        RelativeInsertPosition InsertPosition { get; }

        /// <summary>The index in the target's displayed items.</summary>
        int InsertIndex { get; }

        /// <summary>The index in the target collection itself.</summary>
        int UnfilteredInsertIndex { get; }

        DragDropEffects Effects { get; set; }

        /// <summary>One of the <see cref="DropTargetAdorners" /> types, or null for none.</summary>
        Type DropTargetAdorner { get; set; }
    }
}
