// Stand-in for the GongSolutions.Wpf.DragDrop library (not served by a package registry), written for
// this project: the collection and selection helpers that TelleVel's drop code and oscilloscope
// settings call.
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop.Utilities
{
    public static class ItemsControlExtensions
    {
        /// <summary>
        /// The collection as an IList, looking through a collection view to its source; null if it is none.
        /// </summary>
        public static IList TryGetList(this IEnumerable enumerable)
        {
            return enumerable as IList ?? (enumerable as ICollectionView)?.SourceCollection as IList;
        }

        /// <summary>
        /// The most derived class that every item is an instance of (object for no items).
        /// </summary>
        public static Type GetCommonBaseClass(this IEnumerable items)
        {
            var objects = items.OfType<object>().ToList();
            var type = objects.FirstOrDefault()?.GetType() ?? typeof(object);

            while (!objects.All(type.IsInstanceOfType))
            {
                type = type.BaseType;
            }

            return type;
        }

        public static void ClearSelectedItems(this ItemsControl itemsControl)
        {
            if (itemsControl is DataGrid grid)
            {
                grid.UnselectAll();
            }
            else if ((itemsControl is ListBox list) && (list.SelectionMode != SelectionMode.Single))
            {
                list.UnselectAll();
            }
            else if (itemsControl is Selector selector)
            {
                selector.SelectedIndex = -1;
            }
            else if ((TreeOf(itemsControl) is TreeView tree) && (tree.SelectedItem != null)
                     && (ContainerOf(tree, tree.SelectedItem) is TreeViewItem selected))
            {
                selected.IsSelected = false;
            }
        }

        public static void SetItemSelected(this ItemsControl itemsControl, object item, bool value)
        {
            if ((itemsControl is DataGrid grid) && (grid.SelectionMode != DataGridSelectionMode.Single))
            {
                SetListed(grid.SelectedItems, item, value);
            }
            else if ((itemsControl is ListBox list) && (list.SelectionMode != SelectionMode.Single))
            {
                SetListed(list.SelectedItems, item, value);
            }
            else if (itemsControl is Selector selector)
            {
                if (value || Equals(selector.SelectedItem, item))
                {
                    selector.SelectedItem = value ? item : null;
                }
            }
            else if (ContainerOf(itemsControl, item) is TreeViewItem treeItem)
            {
                treeItem.IsSelected = value;
            }
        }

        private static void SetListed(IList list, object item, bool value)
        {
            if (value && !list.Contains(item))
            {
                list.Add(item);
            }
            else if (!value)
            {
                list.Remove(item);
            }
        }

        private static TreeView TreeOf(DependencyObject element)
        {
            while ((element != null) && !(element is TreeView))
            {
                element = VisualTreeHelper.GetParent(element);
            }

            return element as TreeView;
        }

        /// <summary>
        /// The container of the item in the control or, for a tree, in any of its generated levels.
        /// </summary>
        private static DependencyObject ContainerOf(ItemsControl itemsControl, object item)
        {
            var container = itemsControl.ItemContainerGenerator.ContainerFromItem(item);

            if (container != null)
            {
                return container;
            }

            foreach (var child in itemsControl.Items)
            {
                if ((itemsControl.ItemContainerGenerator.ContainerFromItem(child) is ItemsControl nested)
                    && (ContainerOf(nested, item) is DependencyObject found))
                {
                    return found;
                }
            }

            return null;
        }
    }
}
