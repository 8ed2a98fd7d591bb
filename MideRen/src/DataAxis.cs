/*
 * The value axis of one channel, left of its view: a line and ticks in the channel's color with
 * the values at the heights where the view draws its horizontal guide lines (as many as the axis
 * container's TickCount), and, while the mouse is over the oscilloscope, the value under the
 * crosshair; while a selection is made in this axis' view, also the difference to where it began.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace MideRen
{
    internal class DataAxis : Control
    {
        public static readonly DependencyProperty CrosshairProperty = DependencyProperty.Register(Properties.Resources.MideRenView_MideRenView_Crosshair, typeof(SolidColorBrush), typeof(DataAxis), new FrameworkPropertyMetadata(Brushes.Yellow, FrameworkPropertyMetadataOptions.AffectsRender));

        private const double TickLength = 5;
        private IZenneTraOscChannel _channel;
        private IZenneTraOscDataAxisContainer _container;
        private bool _selecting;
        private double _selectionStartValue;
        private double _crosshairY;
        private string _crosshairText;

        public DataAxis(Binding crosshairBinding)
        {
            BindingOperations.SetBinding(this, CrosshairProperty, crosshairBinding);
            VerticalAlignment = VerticalAlignment.Stretch;
        }

        /// <summary>
        /// The channel whose range and color the axis shows.
        /// </summary>
        public IZenneTraOscChannel Channel
        {
            get { return _channel; }
            set
            {
                if (_channel != null)
                    _channel.PropertyChanged -= ChannelPropertyChanged;
                _channel = value;
                if (_channel != null)
                    _channel.PropertyChanged += ChannelPropertyChanged;
                Refresh();
            }
        }

        /// <summary>
        /// The panel holding the axis; it decides how many ticks to show.
        /// </summary>
        public void SetContainer(IZenneTraOscDataAxisContainer container)
        {
            if (_container != null)
                _container.PropertyChanged -= ContainerPropertyChanged;
            _container = container;
            if (_container != null)
                _container.PropertyChanged += ContainerPropertyChanged;
            InvalidateVisual();
        }

        /// <summary>
        /// Shows the value under the crosshair while the mouse is over the oscilloscope and over the
        /// height of this axis.
        /// </summary>
        public void DoMouseMoved(bool mouseOver, bool selecting)
        {
            double y = Mouse.GetPosition(this).Y;
            bool inside = mouseOver && _channel != null && y >= 0 && y <= ActualHeight && ActualHeight > 0;
            double value = inside ? ToValue(y) : 0;
            if (selecting && !_selecting)
                _selectionStartValue = value;
            _selecting = selecting;
            _crosshairY = y;
            _crosshairText = !inside ? null
                : selecting ? value.ToString(Properties.Resources.DataAxis_DataAxis_F1) + " " + Properties.Resources.DataAxis_DoMouseMoved_Δ + (value - _selectionStartValue).ToString(Properties.Resources.DataAxis_DataAxis_F1)
                : value.ToString(Properties.Resources.DataAxis_DataAxis_F1);
            InvalidateVisual();
        }

        protected override Size MeasureOverride(Size constraint)
        {
            if (_channel == null)
                return new Size(0, 0);
            var (min, max) = Range();
            double width = Math.Max(Text(min.ToString(Properties.Resources.DataAxis_DataAxis_F1), Brushes.Black).Width,
                Text(max.ToString(Properties.Resources.DataAxis_DataAxis_F1), Brushes.Black).Width);
            return new Size(width + TickLength + 6, 0);
        }

        protected override void OnRender(DrawingContext dc)
        {
            if (_channel == null || ActualHeight <= 0)
                return;
            var brush = new SolidColorBrush(_channel.Color);
            var pen = new Pen(brush, 1);
            double right = ActualWidth - 0.5;
            dc.DrawLine(pen, new Point(right, 0), new Point(right, ActualHeight));

            // The same heights as the view's horizontal guide lines: evenly from top to bottom.
            var (min, max) = Range();
            int tickCount = Math.Max(2, _container?.TickCount ?? 3);
            double delta = ActualHeight / (tickCount - 1);
            for (int i = 0; i < tickCount; i++)
            {
                double y = i == tickCount - 1 ? ActualHeight - 1 : i * delta;
                dc.DrawLine(pen, new Point(right - TickLength, y), new Point(right, y));
                var text = Text((max - i * (max - min) / (tickCount - 1)).ToString(Properties.Resources.DataAxis_DataAxis_F1), brush);
                dc.DrawText(text, new Point(right - TickLength - 2 - text.Width, Clamp(y - text.Height / 2, text.Height)));
            }

            if (_crosshairText != null)
            {
                var text = Text(_crosshairText, Brushes.Black);
                double x = Math.Max(0, right - TickLength - 2 - text.Width);
                double y = Clamp(_crosshairY - text.Height / 2, text.Height);
                dc.DrawRectangle(Crosshair, null, new Rect(x, y, text.Width + 2, text.Height));
                dc.DrawText(text, new Point(x + 1, y));
                dc.DrawLine(new Pen(Crosshair, 1), new Point(right - TickLength, _crosshairY), new Point(ActualWidth, _crosshairY));
            }
        }

        private SolidColorBrush Crosshair => (SolidColorBrush)GetValue(CrosshairProperty);

        /// <summary>
        /// The channel's range as the view draws it: an inverted range collapses to its minimum and
        /// a flat one is widened by 1 on each side.
        /// </summary>
        private (double min, double max) Range()
        {
            double min = _channel.Min, max = Math.Max(_channel.Min, _channel.Max);
            return min == max ? (min - 1, max + 1) : (min, max);
        }

        private double ToValue(double y)
        {
            var (min, max) = Range();
            return max - y / ActualHeight * (max - min);
        }

        private double Clamp(double y, double height)
        {
            return Math.Max(0, Math.Min(ActualHeight - height, y));
        }

        private FormattedText Text(string text, Brush brush)
        {
            return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, brush, VisualTreeHelper.GetDpi(this).PixelsPerDip);
        }

        private void Refresh()
        {
            InvalidateMeasure();
            InvalidateVisual();
        }

        private void ChannelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!Dispatcher.CheckAccess())
                Dispatcher.BeginInvoke(new Action(Refresh));
            else
                Refresh();
        }

        private void ContainerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            InvalidateVisual();
        }
    }
}
