// Stand-in for the GongSolutions.Wpf.DragDrop library (not served by a package registry), written for
// this project: the attached properties that make an ItemsControl a drag source and a drop target, over
// System.Windows.DragDrop, and the default handler that moves the item between IList collections.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using GongSolutions.Wpf.DragDrop.Utilities;

namespace GongSolutions.Wpf.DragDrop
{
    public static class DragDrop
    {
        internal const string DragInfoFormat = "GongSolutions.Wpf.DragDrop.DragInfo";

        public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached(
            "IsDragSource", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDragSourceChanged));

        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached(
            "IsDropTarget", typeof(bool), typeof(DragDrop), new PropertyMetadata(false, OnIsDropTargetChanged));

        public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.RegisterAttached(
            "DropHandler", typeof(IDropTarget), typeof(DragDrop));

        /// <summary>
        /// Registered but never read in this stub, so dropped items are not selected; the library
        /// selects them in the target when this is true.
        /// </summary>
        public static readonly DependencyProperty SelectDroppedItemsProperty = DependencyProperty.RegisterAttached(
            "SelectDroppedItems", typeof(bool), typeof(DragDrop), new PropertyMetadata(false));

        private static readonly IDropTarget DefaultDropHandler = new ListDropHandler();

        // The press that may become a drag; one mouse, so one of each.
        private static DragInfo pendingDrag;
        private static Point dragStart;
        private static DropTargetAdorner adorner;

        public static bool GetIsDragSource(UIElement target) => (bool)target.GetValue(IsDragSourceProperty);

        public static void SetIsDragSource(UIElement target, bool value) => target.SetValue(IsDragSourceProperty, value);

        public static bool GetIsDropTarget(UIElement target) => (bool)target.GetValue(IsDropTargetProperty);

        public static void SetIsDropTarget(UIElement target, bool value) => target.SetValue(IsDropTargetProperty, value);

        public static IDropTarget GetDropHandler(UIElement target) => (IDropTarget)target.GetValue(DropHandlerProperty);

        public static void SetDropHandler(UIElement target, IDropTarget value) => target.SetValue(DropHandlerProperty, value);

        public static bool GetSelectDroppedItems(UIElement target) => (bool)target.GetValue(SelectDroppedItemsProperty);

        public static void SetSelectDroppedItems(UIElement target, bool value) => target.SetValue(SelectDroppedItemsProperty, value);

        /// <summary>
        /// The innermost item container (TreeViewItem, ListBoxItem, DataGridRow...) at the point, or null.
        /// </summary>
        internal static UIElement ContainerAt(ItemsControl control, Point point)
        {
            for (var d = VisualTreeHelper.HitTest(control, point)?.VisualHit; (d != null) && (d != control); d = VisualTreeHelper.GetParent(d))
            {
                var owner = ItemsControl.ItemsControlFromItemContainer(d);

                if ((owner != null) && (owner.ItemContainerGenerator.ItemFromContainer(d) != DependencyProperty.UnsetValue))
                {
                    return d as UIElement;
                }
            }

            return null;
        }

        /// <summary>
        /// The part of a container that shows the item itself: a TreeViewItem's header, else the container.
        /// </summary>
        internal static FrameworkElement HeaderOf(UIElement container)
        {
            var element = container as FrameworkElement;
            return (element as TreeViewItem)?.Template?.FindName("PART_Header", element) as FrameworkElement ?? element;
        }

        private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only an ItemsControl becomes a drag source in this stub, and on any other element
            // the property does nothing; the library also drags from plain UIElements, using their
            // DataContext.
            if (d is ItemsControl control)
            {
                control.PreviewMouseLeftButtonDown -= OnMouseDown;
                control.PreviewMouseMove -= OnMouseMove;

                if ((bool)e.NewValue)
                {
                    control.PreviewMouseLeftButtonDown += OnMouseDown;
                    control.PreviewMouseMove += OnMouseMove;
                }
            }
        }

        private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only an ItemsControl becomes a drop target in this stub; on any other element the
            // property has no effect, not even on AllowDrop.
            if (d is ItemsControl control)
            {
                control.DragEnter -= OnDragEnter;
                control.DragOver -= OnDragOver;
                control.DragLeave -= OnDragLeave;
                control.Drop -= OnDrop;
                control.AllowDrop = (bool)e.NewValue;

                if ((bool)e.NewValue)
                {
                    control.DragEnter += OnDragEnter;
                    control.DragOver += OnDragOver;
                    control.DragLeave += OnDragLeave;
                    control.Drop += OnDrop;
                }
            }
        }

        private static void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            var control = (ItemsControl)sender;
            dragStart = e.GetPosition(control);
            var container = ContainerAt(control, dragStart);
            // This stub drags only the one item under the mouse; on a multi-select list the
            // library's DragInfo carries all selected items.
            pendingDrag = container != null ? new DragInfo(container) : null;
        }

        private static void OnMouseMove(object sender, MouseEventArgs e)
        {
            if ((pendingDrag == null) || (e.LeftButton != MouseButtonState.Pressed))
            {
                pendingDrag = null;
                return;
            }

            var control = (ItemsControl)sender;
            var moved = e.GetPosition(control) - dragStart;

            if ((Math.Abs(moved.X) >= SystemParameters.MinimumHorizontalDragDistance) || (Math.Abs(moved.Y) >= SystemParameters.MinimumVerticalDragDistance))
            {
                var dragInfo = pendingDrag;
                pendingDrag = null;
                System.Windows.DragDrop.DoDragDrop(control, new DataObject(DragInfoFormat, dragInfo), DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link);
                HideAdorner();
            }
        }

        private static IDropTarget HandlerOf(object target) => GetDropHandler((UIElement)target) ?? DefaultDropHandler;

        private static void OnDragEnter(object sender, DragEventArgs e)
        {
            HandlerOf(sender).DragEnter(new DropInfo((ItemsControl)sender, e));
            OnDragOver(sender, e);
        }

        private static void OnDragOver(object sender, DragEventArgs e)
        {
            var dropInfo = new DropInfo((ItemsControl)sender, e);
            HandlerOf(sender).DragOver(dropInfo);
            ShowAdorner(dropInfo);
            e.Effects = dropInfo.Effects;
            e.Handled = true;
        }

        private static void OnDragLeave(object sender, DragEventArgs e)
        {
            var control = (ItemsControl)sender;
            var point = e.GetPosition(control);

            // Leaving one child for another inside the control is no leave of the control.
            if (new Rect(control.RenderSize).Contains(point))
            {
                return;
            }

            HideAdorner();
            HandlerOf(sender).DragLeave(new DropInfo(control, e));
        }

        private static void OnDrop(object sender, DragEventArgs e)
        {
            HideAdorner();
            var dropInfo = new DropInfo((ItemsControl)sender, e);
            var handler = HandlerOf(sender);

            // DragOver decides the effect on this very position; a refused drop changes nothing.
            handler.DragOver(dropInfo);

            if (dropInfo.Effects != DragDropEffects.None)
            {
                handler.Drop(dropInfo);
            }

            e.Effects = dropInfo.Effects;
            e.Handled = true;
        }

        private static void ShowAdorner(DropInfo dropInfo)
        {
            var type = dropInfo.Effects == DragDropEffects.None ? null : dropInfo.DropTargetAdorner;

            if ((adorner != null) && ((adorner.GetType() != type) || (adorner.AdornedElement != dropInfo.VisualTarget)))
            {
                HideAdorner();
            }

            if (type == null)
            {
                return;
            }

            if (adorner == null)
            {
                var layer = AdornerLayer.GetAdornerLayer(dropInfo.VisualTarget);

                if (layer == null)
                {
                    return;
                }

                adorner = (DropTargetAdorner)Activator.CreateInstance(type, dropInfo.VisualTarget);
                layer.Add(adorner);
            }

            adorner.DropInfo = dropInfo;
            adorner.InvalidateVisual();
        }

        private static void HideAdorner()
        {
            if (adorner != null)
            {
                AdornerLayer.GetAdornerLayer(adorner.AdornedElement)?.Remove(adorner);
                adorner = null;
            }
        }

        /// <summary>
        /// Used where no DropHandler is set: moves the dragged item from its source collection into the
        /// target collection at the insert index, when the target is an IList that can hold it.
        /// </summary>
        private sealed class ListDropHandler : IDropTarget
        {
            public void DragEnter(IDropInfo dropInfo)
            {
            }

            public void DragOver(IDropInfo dropInfo)
            {
                var list = dropInfo.TargetCollection.TryGetList();
                var source = dropInfo.DragInfo?.VisualSourceItem;
                var itemType = list?.GetType().GetInterfaces()
                    .FirstOrDefault(i => i.IsGenericType && (i.GetGenericTypeDefinition() == typeof(IList<>)))?
                    .GetGenericArguments()[0];

                // An item cannot go into itself or its own children.
                var accepted = (source != null) && (list != null) && !list.IsReadOnly && !list.IsFixedSize
                               && ((itemType == null) || itemType.IsInstanceOfType(dropInfo.Data))
                               && (dropInfo.VisualTargetItem != source)
                               && ((dropInfo.VisualTargetItem == null) || !dropInfo.VisualTargetItem.IsDescendantOf(source));

                // This stub only ever offers Move and ignores the copy key state; the library's
                // default handler offers Copy when the drag's copy key state is held.
                dropInfo.Effects = accepted ? DragDropEffects.Move : DragDropEffects.None;
                dropInfo.DropTargetAdorner = dropInfo.InsertPosition == RelativeInsertPosition.TargetItemCenter
                    ? DropTargetAdorners.Highlight
                    : DropTargetAdorners.Insert;
            }

            public void DragLeave(IDropInfo dropInfo)
            {
            }

            public void Drop(IDropInfo dropInfo)
            {
                var target = dropInfo.TargetCollection.TryGetList();
                var source = dropInfo.DragInfo.SourceCollection.TryGetList();
                var insertIndex = dropInfo.UnfilteredInsertIndex;
                var index = source?.IndexOf(dropInfo.Data) ?? -1;

                // Within one collection that can move its items (ObservableCollection), the item is moved,
                // so that listeners see a Move rather than a Remove and an Add.
                if ((index >= 0) && ReferenceEquals(source, target)
                    && (source.GetType().GetMethod("Move", new[] { typeof(int), typeof(int) }) is System.Reflection.MethodInfo move))
                {
                    move.Invoke(source, new object[] { index, Math.Min(Math.Max(index < insertIndex ? insertIndex - 1 : insertIndex, 0), source.Count - 1) });
                    return;
                }

                if (index >= 0)
                {
                    source.RemoveAt(index);

                    if (ReferenceEquals(source, target) && (index < insertIndex))
                    {
                        --insertIndex;
                    }
                }

                target.Insert(Math.Min(Math.Max(insertIndex, 0), target.Count), dropInfo.Data);
            }
        }
    }
}
