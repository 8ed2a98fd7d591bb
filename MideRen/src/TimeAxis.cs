/*
 * The time axis under the last view: a tick and a label for each time tick the view reports through
 * TimeTicksChanged, and, while the mouse is over the oscilloscope, the time under the crosshair;
 * while a selection is made, also the time where it began.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace MideRen
{
    internal class TimeAxis : Control
    {
        public static readonly DependencyProperty CrosshairProperty = DependencyProperty.Register(Properties.Resources.MideRenView_MideRenView_Crosshair, typeof(SolidColorBrush), typeof(TimeAxis), new FrameworkPropertyMetadata(Brushes.Yellow, FrameworkPropertyMetadataOptions.AffectsRender));

        private const double TickLength = 4;
        private IMideRenView _oscilloscopeView;
        private List<(double, double)> _timeTicks = new List<(double, double)>();
        private bool _selecting;
        private (double x, double time)? _crosshair;
        private (double x, double time)? _selectionStart;

        public TimeAxis(Binding crosshairBinding)
        {
            BindingOperations.SetBinding(this, CrosshairProperty, crosshairBinding);
        }

        /// <summary>
        /// The view whose time ticks and viewport the axis shows.
        /// </summary>
        public IMideRenView OscilloscopeView
        {
            get { return _oscilloscopeView; }
            set
            {
                if (_oscilloscopeView != null)
                    _oscilloscopeView.TimeTicksChanged -= OscilloscopeViewTimeTicksChanged;
                _oscilloscopeView = value;
                if (_oscilloscopeView != null)
                    _oscilloscopeView.TimeTicksChanged += OscilloscopeViewTimeTicksChanged;
                _timeTicks = new List<(double, double)>();
                InvalidateVisual();
            }
        }

        /// <summary>
        /// Shows the time under the crosshair; the axis spans the same columns as the view, so its x
        /// is the view's x.
        /// </summary>
        public void DoMouseMoved(bool mouseOver, bool selecting)
        {
            double x = Mouse.GetPosition(this).X;
            _crosshair = null;
            if (mouseOver && _oscilloscopeView != null && ActualWidth > 0 && x >= 0 && x <= ActualWidth)
            {
                var viewPort = _oscilloscopeView.ViewPortWorld;
                _crosshair = (x, viewPort.StartTime + x * viewPort.Width / ActualWidth);
            }
            if (!selecting)
                _selectionStart = null;
            else if (!_selecting)
                _selectionStart = _crosshair;
            _selecting = selecting;
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            var brush = Foreground ?? Brushes.Gray;
            var pen = new Pen(brush, 1);
            string format = Format();
            foreach (var (x, time) in _timeTicks)
            {
                if (x < 0 || x > ActualWidth)
                    continue;
                dc.DrawLine(pen, new Point(x, 0), new Point(x, TickLength));
                var text = Text(time.ToString(format), brush);
                dc.DrawText(text, new Point(ClampX(x - text.Width / 2, text.Width), TickLength));
            }
            foreach (var marker in new[] { _selectionStart, _crosshair })
            {
                if (marker == null)
                    continue;
                var text = Text(marker.Value.time.ToString(format), Brushes.Black);
                double left = ClampX(marker.Value.x - text.Width / 2, text.Width + 2);
                dc.DrawRectangle(Crosshair, null, new Rect(left, TickLength, text.Width + 2, text.Height));
                dc.DrawText(text, new Point(left + 1, TickLength));
                dc.DrawLine(new Pen(Crosshair, 1), new Point(marker.Value.x, 0), new Point(marker.Value.x, TickLength));
            }
        }

        private SolidColorBrush Crosshair => (SolidColorBrush)GetValue(CrosshairProperty);

        /// <summary>
        /// As many decimals as the tick step needs, in the format the view measures its labels with.
        /// </summary>
        private string Format()
        {
            double step = _timeTicks.Count > 1 ? _timeTicks[1].Item2 - _timeTicks[0].Item2 : 1;
            int decimals = step >= 1 || step <= 0 ? 0 : (int)Math.Ceiling(-Math.Log10(step) - 1e-9);
            return Properties.Resources.MideRenView_DrawTimeGuideLines_F + decimals;
        }

        private double ClampX(double x, double width)
        {
            return Math.Max(0, Math.Min(ActualWidth - width, x));
        }

        private FormattedText Text(string text, Brush brush)
        {
            return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, brush, VisualTreeHelper.GetDpi(this).PixelsPerDip);
        }

        private void OscilloscopeViewTimeTicksChanged(object sender, TimeTicksChangedEventArgs e)
        {
            _timeTicks = e.TimeTicks;
            InvalidateVisual();
        }
    }
}
