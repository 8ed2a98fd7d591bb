/*
 * The part of an oscilloscope view that all views share: the image the view draws into, the world
 * viewport (held by the container, so all views show the same time range), the render loop that
 * redraws when the container asks for it, and the mouse: moving shows the crosshair, the left
 * button selects a time range to zoom into, the right button pans and the wheel zooms.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MideRen.GUI
{
    internal abstract class MideRenViewBase : Grid, IMideRenView, INotifyPropertyChanged
    {
        private uint _redrawCheckValue;
        private ZenneTraViewPort _lastViewPortWorld;
        private Point _lastPanPoint;

        protected MideRenViewBase(IMideRenViewContainer container)
        {
            Container = container;
            Background = Brushes.Transparent;
            ClipToBounds = true;
            Children.Add(ImageViewport);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual event MouseMovedEventHandler MouseMoved;

        public abstract event TimeTicksChangedEventHandler TimeTicksChanged;

        public abstract event ViewPortChangedEventHandler ViewPortWorldChanged;

        public abstract ReadOnlyObservableCollection<IZenneTraOscChannel> Channels { get; set; }

        protected IMideRenViewContainer Container { get; }

        protected Image ImageViewport { get; } = new Image();

        /// <summary>
        /// The world viewport, shared by all views of the container.
        /// </summary>
        public ZenneTraViewPort ViewPortWorld
        {
            get { return Container.ViewPortWorld; }
            set
            {
                Container.ViewPortWorld = value;
                _lastViewPortWorld = value;
                OnViewPortWorldChanged();
            }
        }

        public bool Selecting { get; private set; }

        protected bool MouseOver => Container.MouseOver;

        protected Point StartMousePoint { get; private set; }

        protected bool AutoScroll
        {
            get { return Container.AutoScroll; }
            set { Container.AutoScroll = value; }
        }

        protected bool Panning => Container.Panning;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Runs once a frame: follows a viewport changed elsewhere (another view, a binding) and
        /// redraws the charts when the container asks for it, the markers always.
        /// </summary>
        protected void CompositionTargetRendering(object sender, EventArgs e)
        {
            if (!_lastViewPortWorld.Equals(Container.ViewPortWorld))
            {
                _lastViewPortWorld = Container.ViewPortWorld;
                OnViewPortWorldChanged(true);
            }
            Draw(Container.CheckNeedsRedraw(ref _redrawCheckValue));
        }

        protected abstract void OnViewPortWorldChanged(bool forcedUpdate = false);

        protected abstract void Draw(bool forceDrawDataCharts);

        protected abstract void UpdateMarker();

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            Container.MouseOver = true;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            Container.MouseOver = false;
            Container.DoMouseMoved(this, Selecting);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (Panning && ActualWidth > 0)
            {
                var point = e.GetPosition(this);
                ViewPortWorld = ViewPortWorld.Offset((_lastPanPoint.X - point.X) * ViewPortWorld.Width / ActualWidth);
                _lastPanPoint = point;
            }
            MouseMoved?.Invoke(this, new MouseMovedEventArgs());
            Container.DoMouseMoved(this, Selecting);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            StartMousePoint = e.GetPosition(this);
            Selecting = true;
            Container.GlobalSelecting = true;
            AutoScroll = false;
            CaptureMouse();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (!Selecting)
                return;
            Selecting = false;
            Container.GlobalSelecting = false;
            ReleaseMouseCapture();
            // A selection at least two pixels wide becomes the new time range.
            double x1 = Math.Max(0, Math.Min(StartMousePoint.X, e.GetPosition(this).X));
            double x2 = Math.Min(ActualWidth, Math.Max(StartMousePoint.X, e.GetPosition(this).X));
            if (x2 - x1 >= 2)
                ViewPortWorld = new ZenneTraViewPort(ToTime(x1), ToTime(x2));
            Container.DoMouseMoved(this, Selecting);
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);
            _lastPanPoint = e.GetPosition(this);
            Container.Panning = true;
            AutoScroll = false;
            CaptureMouse();
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
            Container.Panning = false;
            ReleaseMouseCapture();
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            AutoScroll = false;
            ViewPortWorld = ViewPortWorld.Zoom(ToTime(e.GetPosition(this).X), e.Delta > 0 ? 0.8 : 1.25);
        }

        private double ToTime(double x)
        {
            return ViewPortWorld.StartTime + (ActualWidth > 0 ? x * ViewPortWorld.Width / ActualWidth : 0);
        }
    }
}
