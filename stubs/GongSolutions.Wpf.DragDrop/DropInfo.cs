// Stand-in for the GongSolutions.Wpf.DragDrop library (not served by a package registry), written for
// this project: the drag and drop descriptions, worked out from the item containers under the mouse.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using GongSolutions.Wpf.DragDrop.Utilities;

namespace GongSolutions.Wpf.DragDrop
{
    internal sealed class DragInfo : IDragInfo
    {
        public DragInfo(UIElement container)
        {
            var owner = ItemsControl.ItemsControlFromItemContainer(container);
            VisualSourceItem = container;
            SourceItem = owner.ItemContainerGenerator.ItemFromContainer(container);
            SourceCollection = owner.ItemsSource ?? owner.Items;
        }

        public object Data => SourceItem;

        public object SourceItem { get; }

        public IEnumerable SourceCollection { get; }

        public UIElement VisualSourceItem { get; }

        public DragDropKeyStates DragDropCopyKeyState => DragDropKeyStates.None;
    }

    internal sealed class DropInfo : IDropInfo
    {
        public DropInfo(ItemsControl target, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DragDrop.DragInfoFormat))
            {
                DragInfo = e.Data.GetData(DragDrop.DragInfoFormat) as IDragInfo;
            }

            Data = DragInfo != null ? DragInfo.Data : e.Data;
            KeyStates = e.KeyStates;
            VisualTarget = target;

            var container = DragDrop.ContainerAt(target, e.GetPosition(target));

            if (container == null)
            {
                // Empty space: the drop goes to the end of the target's own collection.
                TargetCollection = target.ItemsSource ?? target.Items;
                InsertIndex = target.Items.Count;
                UnfilteredInsertIndex = TargetCollection.TryGetList()?.Count ?? InsertIndex;
                return;
            }

            var owner = ItemsControl.ItemsControlFromItemContainer(container);
            var header = DragDrop.HeaderOf(container);
            var y = e.GetPosition(header).Y;
            var height = header.RenderSize.Height;
            var nested = container as ItemsControl;

            VisualTargetItem = container;
            TargetItem = owner.ItemContainerGenerator.ItemFromContainer(container);

            if ((nested?.ItemsSource != null) && (y > height / 4) && (y < height * 3 / 4))
            {
                // The centre of an item with children of its own: the drop goes into them, at the end.
                InsertPosition = RelativeInsertPosition.TargetItemCenter;
                TargetCollection = nested.ItemsSource;
                InsertIndex = nested.Items.Count;
                UnfilteredInsertIndex = TargetCollection.TryGetList()?.Count ?? InsertIndex;
                return;
            }

            var after = y >= height / 2 ? 1 : 0;
            InsertPosition = after == 1 ? RelativeInsertPosition.AfterTargetItem : RelativeInsertPosition.BeforeTargetItem;
            TargetCollection = owner.ItemsSource ?? owner.Items;
            InsertIndex = owner.ItemContainerGenerator.IndexFromContainer(container) + after;
            var index = TargetCollection.TryGetList()?.IndexOf(TargetItem) ?? -1;
            UnfilteredInsertIndex = index < 0 ? InsertIndex : index + after;
        }

        public object Data { get; }

        public IDragInfo DragInfo { get; }

        /// <summary>
        /// True for any drag that this stub's DragDrop started; the library instead compares the
        /// DragDropContext values of the source and the target.
        /// </summary>
        public bool IsSameDragDropContextAsSource => DragInfo != null;

        public DragDropKeyStates KeyStates { get; }

        public UIElement VisualTarget { get; }

        public UIElement VisualTargetItem { get; }

        public object TargetItem { get; }

        public IEnumerable TargetCollection { get; }

        public RelativeInsertPosition InsertPosition { get; }

        public int InsertIndex { get; }

        public int UnfilteredInsertIndex { get; }

        public DragDropEffects Effects { get; set; }

        public Type DropTargetAdorner { get; set; }
    }
}
