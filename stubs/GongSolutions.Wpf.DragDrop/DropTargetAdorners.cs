// Stand-in for the GongSolutions.Wpf.DragDrop library (not served by a package registry), written for
// this project: the adorners a drop handler picks while dragging, a highlight rectangle around the
// target item or an insert line above or below it.
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// The adorner types a drop handler assigns to <see cref="IDropInfo.DropTargetAdorner" />.
    /// </summary>
    public static class DropTargetAdorners
    {
        public static Type Highlight => typeof(DropTargetHighlightAdorner);

        public static Type Insert => typeof(DropTargetInsertionAdorner);
    }

    /// <summary>
    /// Drawn over the whole drop target, at the place of the target item.
    /// </summary>
    internal abstract class DropTargetAdorner : Adorner
    {
        protected DropTargetAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            IsHitTestVisible = false;
        }

        public IDropInfo DropInfo { get; set; }

        protected Brush Brush => SystemColors.HighlightBrush;

        /// <summary>The target item's own bounds (a tree item's header) in the drop target's coordinates.</summary>
        protected Rect TargetItemBounds()
        {
            var header = DragDrop.HeaderOf(DropInfo.VisualTargetItem);
            return header.TransformToAncestor(AdornedElement).TransformBounds(new Rect(header.RenderSize));
        }
    }

    internal sealed class DropTargetHighlightAdorner : DropTargetAdorner
    {
        public DropTargetHighlightAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var bounds = DropInfo?.VisualTargetItem != null ? TargetItemBounds() : new Rect(AdornedElement.RenderSize);
            var fill = Brush.Clone();
            fill.Opacity = 0.2;
            drawingContext.DrawRectangle(fill, new Pen(Brush, 1), bounds);
        }
    }

    internal sealed class DropTargetInsertionAdorner : DropTargetAdorner
    {
        public DropTargetInsertionAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (DropInfo?.VisualTargetItem == null)
            {
                return;
            }

            var bounds = TargetItemBounds();
            var y = DropInfo.InsertPosition == RelativeInsertPosition.BeforeTargetItem ? bounds.Top : bounds.Bottom;
            drawingContext.DrawLine(new Pen(Brush, 2), new Point(bounds.Left, y), new Point(bounds.Right, y));
        }
    }
}
