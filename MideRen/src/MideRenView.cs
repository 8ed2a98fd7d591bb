/*
 * Renders each channel's live trace and its faded earlier traces into a WriteableBitmap sized to
 * the view in device pixels, then overlays dotted time and level grid lines and publishes the time
 * tick positions. Every channel in Channels owns a ChannelIterators entry whose start and end
 * iterators are kept on the viewport edges; they are repositioned when the viewport moves, the
 * channel list changes or a channel swaps its series, and DrawDataSeries walks between them. Draw
 * rebuilds the bitmap only when asked to and always refreshes the crosshair and selection shapes,
 * which sit on a canvas above the image. New samples arrive through data series change
 * notifications, are moved to the UI thread, shift the viewport while AutoScroll is on and request
 * a redraw through Container.SetNeedsRedraw.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Interop;
using MideRen.GUI;
using CustomResource = MideRen.Properties.Resources;

namespace MideRen
{
    internal class MideRenView : MideRenViewBase
    {
        /// <summary>
        /// Shared by all views: each constructor copies its current value into _instanceNumber and
        /// then increments it, so views are numbered from 0 in construction order.
        /// </summary>
        private static int instanceCount = 0;

        private readonly int _instanceNumber;

        static MideRenView()
        {
            // Makes WPF look up a default style keyed by this type rather than by the base type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MideRenView),
                new FrameworkPropertyMetadata(typeof(MideRenView)));
        }

        // ----------------------- //
        // Elements of the control //
        // ----------------------- //
        private readonly Dictionary<IZenneTraOscChannel, ChannelIterators> _iterators = new Dictionary<IZenneTraOscChannel, ChannelIterators>();
        /// <summary>
        /// The crosshair lines track the mouse, or the far corner of a selection; the selection
        /// start lines mark the opposite corner while a selection is being dragged.
        /// </summary>
        private readonly Line _markerHLine = new Line();
        private readonly Line _markerVLine = new Line();
        private readonly Line _selectionStartMarkerHLine = new Line();
        private readonly Line _selectionStartMarkerVLine = new Line();
        private readonly Rectangle _selectionRectangle = new Rectangle();
        private readonly Canvas _markerCanvas = new Canvas();
        /// <summary>
        /// Hidden and never hit-tested; DrawTimeGuideLines only measures tick label strings with it
        /// to choose the tick spacing.
        /// </summary>
        private TextBlock _textBoxForCalc = new TextBlock();
        private IZenneTraOscDataAxisContainer _dataAxisContainer;
        /// <summary>
        /// Replaced on every size change of the viewport; Draw returns early while it is null.
        /// </summary>
        private WriteableBitmap _writeableBmp;
        /// <summary>
        /// Every channel in this collection must have an entry in _iterators, because Draw indexes
        /// that dictionary without checking.
        /// </summary>
        private ReadOnlyObservableCollection<IZenneTraOscChannel> _channels;

        public MideRenView(IMideRenViewContainer container, IZenneTraOscDataAxisContainer dataAxisContainer) : base(container)
        {
            _instanceNumber = instanceCount;
            instanceCount++;

            // A 100 by 100 bitmap lets the image show something before the first SizeChanged
            // replaces it with one matching the view's pixel size.
            _writeableBmp = BitmapFactory.New(100, 100);

            ImageViewport.Source = _writeableBmp;
            ImageViewport.HorizontalAlignment = HorizontalAlignment.Stretch;
            ImageViewport.VerticalAlignment = VerticalAlignment.Stretch;
            // Fill scales the bitmap, which is in device pixels, onto the layout area of the
            // image; BmpToMousePoint reverses this scaling.
            ImageViewport.Stretch = Stretch.Fill;

            _textBoxForCalc.IsHitTestVisible = false;
            _textBoxForCalc.Visibility = Visibility.Hidden;
            _markerCanvas.Children.Add(_textBoxForCalc);

            // None of the overlay elements take mouse input, so clicks and drags reach the view
            // underneath them.
            _markerCanvas.IsHitTestVisible = false;
            _markerHLine.IsHitTestVisible = false;
            _markerVLine.IsHitTestVisible = false;
            _selectionStartMarkerHLine.IsHitTestVisible = false;
            _selectionStartMarkerVLine.IsHitTestVisible = false;
            _selectionRectangle.IsHitTestVisible = false;

            // All overlay shapes share one brush bound to a container property whose path comes
            // from a resource string.
            _markerHLine.SetBinding(Shape.StrokeProperty, new Binding(CustomResource.MideRenView_MideRenView_Crosshair) { Source = container });
            _markerVLine.SetBinding(Shape.StrokeProperty, new Binding(CustomResource.MideRenView_MideRenView_Crosshair) { Source = container });
            _markerHLine.StrokeThickness = 1;
            _markerVLine.StrokeThickness = 1;
            _markerHLine.Visibility = Visibility.Hidden;
            _markerVLine.Visibility = Visibility.Hidden;
            // The left end of the horizontal lines and the top end of the vertical lines stay at
            // 0; UpdateMarker sets the other ends to the viewport size, so each line spans the
            // whole area.
            _markerHLine.X1 = 0;
            _markerVLine.Y1 = 0;
            // The lines get the topmost z-index so they are drawn over the selection rectangle,
            // which sits one level lower.
            Panel.SetZIndex(_markerHLine, int.MaxValue);
            Panel.SetZIndex(_markerVLine, int.MaxValue);

            _selectionStartMarkerHLine.SetBinding(Shape.StrokeProperty, new Binding(CustomResource.MideRenView_MideRenView_Crosshair) { Source = container });
            _selectionStartMarkerVLine.SetBinding(Shape.StrokeProperty, new Binding(CustomResource.MideRenView_MideRenView_Crosshair) { Source = container });
            _selectionStartMarkerHLine.StrokeThickness = 1;
            _selectionStartMarkerVLine.StrokeThickness = 1;
            _selectionStartMarkerHLine.Visibility = Visibility.Hidden;
            _selectionStartMarkerVLine.Visibility = Visibility.Hidden;
            _selectionStartMarkerHLine.X1 = 0;
            _selectionStartMarkerVLine.Y1 = 0;
            Panel.SetZIndex(_selectionStartMarkerHLine, int.MaxValue);
            Panel.SetZIndex(_selectionStartMarkerVLine, int.MaxValue);

            _selectionRectangle.SetBinding(Shape.FillProperty, new Binding(CustomResource.MideRenView_MideRenView_Crosshair) { Source = container });
            // A 0.3 opacity lets the traces show through the selected area.
            _selectionRectangle.Opacity = 0.3;
            _selectionRectangle.Visibility = Visibility.Hidden;
            Panel.SetZIndex(_selectionRectangle, int.MaxValue - 1);

            Children.Add(_markerCanvas);
            // Puts the overlay canvas above the image and the other children of the view.
            Panel.SetZIndex(_markerCanvas, int.MaxValue - 1);
            _markerCanvas.Children.Add(_selectionRectangle);
            _markerCanvas.Children.Add(_markerHLine);
            _markerCanvas.Children.Add(_markerVLine);
            _markerCanvas.Children.Add(_selectionStartMarkerHLine);
            _markerCanvas.Children.Add(_selectionStartMarkerVLine);

            // Hooks a handler to the per-frame rendering event of WPF.
            CompositionTarget.Rendering += CompositionTargetRendering;

            // A new bitmap is built whenever the image changes size.
            ImageViewport.SizeChanged += ViewPortContainerSizeChanged;

            _dataAxisContainer = dataAxisContainer;
            // Any change on the axis container, such as its tick count read by
            // DrawHorizontalGuideLines, requests a redraw.
            _dataAxisContainer.PropertyChanged += (e, s) => { Container.SetNeedsRedraw(); };
        }

        private int VerticalTickCount => _dataAxisContainer.TickCount;

        public override event TimeTicksChangedEventHandler TimeTicksChanged;

        public override event ViewPortChangedEventHandler ViewPortWorldChanged;

        public override ReadOnlyObservableCollection<IZenneTraOscChannel> Channels
        {
            get { return _channels; }
            set
            {
                // The old channels are detached first, removing their iterators and handlers,
                // before the field changes; otherwise their handlers would stay attached and their
                // dictionary entries would remain. A null collection is accepted on either side.
                UnsubscribeFromChannelCollection(_channels);
                if (_channels != null)
                {
                    ((INotifyCollectionChanged)_channels).CollectionChanged -= ChannelsCollectionChanged;
                }
                _channels = value;
                // Subscribing the new channels creates their iterator entries before the next Draw
                // indexes them.
                SubscribeToChannelCollection(_channels);
                if (_channels != null)
                {
                    ((INotifyCollectionChanged)_channels).CollectionChanged += ChannelsCollectionChanged;
                }
                Container.SetNeedsRedraw();
            }
        }

        protected override void OnViewPortWorldChanged(bool forcedUpdate = false)
        {
            // Find iterator positions based on new world coords
            foreach (var kvp in _iterators)
            {
                // The start iterator sits on the last sample at or before the left edge and the
                // end iterator on the first sample at or after the right edge, so segments
                // crossing either edge are still drawn.
                kvp.Value.StartIterator.FindLastLessOrEqual(ViewPortWorld.StartTime);
                kvp.Value.EndIterator.FindFirstEqualOrGreater(ViewPortWorld.EndTime);

                // Only the first HistorySeriesShown history iterators are positioned, since Draw
                // never uses the others.
                var historyCount = Math.Min(Container.HistorySeriesShown, kvp.Value.HistoryStartInterators.Count);
                for (int i = 0; i < historyCount; i++)
                {
                    kvp.Value.HistoryStartInterators[i].FindLastLessOrEqual(ViewPortWorld.StartTime);
                    kvp.Value.HistoryEndInterators[i].FindFirstEqualOrGreater(ViewPortWorld.EndTime);
                }
            }
            Container.SetNeedsRedraw();
            ViewPortWorldChanged?.Invoke(this);
            // A forced update still raises ViewPortWorldChanged but does not send the property
            // change notification.
            if (!forcedUpdate)
            {
                NotifyPropertyChanged("ViewPortWorld");
            }
        }

        protected override void Draw(bool forceDrawDataCharts)
        {
            // The bitmap is cleared and redrawn only when forceDrawDataCharts is set; otherwise
            // only the markers are refreshed.
            if (_writeableBmp == null)
                return;
            if (forceDrawDataCharts)
            {
                using (var context = _writeableBmp.GetBitmapContext(ReadWriteMode.ReadWrite))
                {
                    // Clear whole bitmap
                    _writeableBmp.Clear(Container.DrawingBackground);

                    if (_channels != null)
                    {
                        // determine highest historyCount
                        int historyCount = 0;
                        // historyCount ends as the largest number of history series of any
                        // channel, capped by HistorySeriesShown; with no channels it stays 0 and
                        // no history is drawn.
                        bool first = true;
                        foreach (var channel in _channels)
                        {
                            // Throws if a channel was never subscribed, which the Channels setter
                            // and ChannelsCollectionChanged prevent.
                            var iterators = _iterators[channel];
                            if (first)
                                historyCount = iterators.HistoryStartInterators.Count;
                            else
                                historyCount = Math.Max(historyCount, iterators.HistoryStartInterators.Count);
                            first = false;
                        }
                        historyCount = Math.Min(Container.HistorySeriesShown, historyCount);


                        // History is drawn from the highest index down to 0, so lower indices
                        // paint over higher ones and the live series, drawn next, covers them all.
                        for (int i = historyCount - 1; i >= 0; i--)
                        {
                            foreach (var channel in _channels)
                            {
                                var iterators = _iterators[channel];
                                var historyShown = Math.Min(Container.HistorySeriesShown, iterators.HistoryStartInterators.Count);

                                var channelMin = channel.Min;
                                var channelMax = channel.Max;
                                // An inverted range collapses to a single value, which
                                // DrawDataSeries then widens by 1 on each side.
                                if (channelMax < channelMin)
                                    channelMax = channelMin;

                                // A channel may have fewer history series than historyCount, so
                                // both its shown count and its actual series count are checked.
                                if (i < historyShown && i < channel.HistoricalDataSeries.Count)
                                {
                                    var series = channel.HistoricalDataSeries[i];
                                    var colorClone = channel.Color;
                                    // Later series get less alpha; with historyShown 3, 255/4 is
                                    // 63 in integer arithmetic, so index 0 gets 192, index 1 gets
                                    // 129 and index 2 gets 66.
                                    colorClone.A = (byte)(255 - (255 / (historyShown + 1)) * (i + 1));
                                    // Blending with the background ahead of time yields an opaque
                                    // color, so a fainter trace is a paler color rather than a
                                    // transparent one.
                                    colorClone = AlphaBlend(Container.DrawingBackground, colorClone);
                                    var startIterator = iterators.HistoryStartInterators[i];
                                    var endIterator = iterators.HistoryEndInterators[i];
                                    // At least two samples are needed to draw a line.
                                    if (series.Length > 1)
                                    {
                                        DrawDataSeries(_writeableBmp, series, channelMin, channelMax, colorClone, startIterator, endIterator);
                                    }
                                }
                            }
                        }

                        foreach (var channel in _channels)
                        {
                            var iterators = _iterators[channel];

                            var curColor = channel.Color;
                            var series = channel.DataSeries;
                            var min = channel.Min;
                            var max = channel.Max;
                            if (max < min)
                                max = min;

                            var startIterator = iterators.StartIterator;
                            var endIterator = iterators.EndIterator;
                            if (series.Length > 1)
                            {
                                DrawDataSeries(_writeableBmp, series, min, max, curColor, startIterator, endIterator);
                            }
                        }
                    }

                    // Grid lines are drawn last, over the traces.
                    DrawTimeGuideLines(_writeableBmp);
                    DrawHorizontalGuideLines(_writeableBmp);
                }

                ImageViewport.InvalidateVisual();
            }
            // The markers are refreshed on every call so the crosshair follows the mouse even when
            // the traces are not redrawn.
            UpdateMarker();
        }

        protected override void UpdateMarker()
        {
            if (MouseOver)
            {
                var start = StartMousePoint;
                var end = Mouse.GetPosition(this);
                // The two corners are put in order per axis; a start of (50,80) and an end of
                // (20,30) give a minimum of (20,30) and a maximum of (50,80).
                Point minPoint = start;
                Point maxPoint = end;
                if (minPoint.X > maxPoint.X)
                {
                    minPoint.X = maxPoint.X;
                    maxPoint.X = start.X;
                }
                if (minPoint.Y > maxPoint.Y)
                {
                    minPoint.Y = maxPoint.Y;
                    maxPoint.Y = start.Y;
                }
                // Both corners are clamped into the view before they place the rectangle and the
                // lines.
                minPoint = LimitPointIntoImageViewSize(minPoint);
                maxPoint = LimitPointIntoImageViewSize(maxPoint);

                // Line lengths follow the current viewport size on every update.
                _markerHLine.X2 = ImageViewport.ActualWidth;
                _selectionStartMarkerHLine.X2 = ImageViewport.ActualWidth;
                _markerVLine.Y2 = ImageViewport.ActualHeight;
                _selectionStartMarkerVLine.Y2 = ImageViewport.ActualHeight;

                if (Selecting)
                {
                    Canvas.SetLeft(_selectionRectangle, minPoint.X);
                    Canvas.SetTop(_selectionRectangle, minPoint.Y);
                    _selectionRectangle.Width = maxPoint.X - minPoint.X;
                    _selectionRectangle.Height = maxPoint.Y - minPoint.Y;

                    // While selecting, the crosshair sits on the maximum corner and the start
                    // lines on the minimum corner, whichever of them the mouse is on.
                    _markerHLine.Y1 = maxPoint.Y;
                    _markerHLine.Y2 = maxPoint.Y;
                    _selectionStartMarkerHLine.Y1 = minPoint.Y;
                    _selectionStartMarkerHLine.Y2 = minPoint.Y;

                    _markerVLine.X1 = maxPoint.X;
                    _markerVLine.X2 = maxPoint.X;
                    _selectionStartMarkerVLine.X1 = minPoint.X;
                    _selectionStartMarkerVLine.X2 = minPoint.X;

                    _markerHLine.Visibility = Visibility.Visible;
                    _markerVLine.Visibility = Visibility.Visible;
                    _selectionStartMarkerHLine.Visibility = Visibility.Visible;
                    _selectionStartMarkerVLine.Visibility = Visibility.Visible;
                    _selectionRectangle.Visibility = Visibility.Visible;
                }
                else
                {
                    // Without a selection the crosshair uses the raw mouse position, which is not
                    // clamped.
                    _markerHLine.Y1 = end.Y;
                    _markerHLine.Y2 = end.Y;
                    _markerVLine.X1 = end.X;
                    _markerVLine.X2 = end.X;
                    _markerHLine.Visibility = Visibility.Visible;
                    _markerVLine.Visibility = Visibility.Visible;
                    _selectionStartMarkerHLine.Visibility = Visibility.Hidden;
                    _selectionStartMarkerVLine.Visibility = Visibility.Hidden;
                    _selectionRectangle.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                _selectionRectangle.Visibility = Visibility.Hidden;
                _markerHLine.Visibility = Visibility.Hidden;
                _markerVLine.Visibility = Visibility.Hidden;
                _selectionStartMarkerHLine.Visibility = Visibility.Hidden;
                _selectionStartMarkerVLine.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Mixes each color channel linearly by the foreground alpha; a foreground red of 255 at
        /// alpha 192 over a background red of 0 gives (255*192 + 0*63)/255 = 192, and FromRgb
        /// returns the result fully opaque.
        /// </summary>
        private static Color AlphaBlend(Color background, Color foreground)
        {
            byte alphaForeground = foreground.A;
            byte alphaBackground = (byte)(255 - alphaForeground);
            byte red = (byte)((foreground.R * alphaForeground + background.R * alphaBackground) / 255);
            byte green = (byte)((foreground.G * alphaForeground + background.G * alphaBackground) / 255);
            byte blue = (byte)((foreground.B * alphaForeground + background.B * alphaBackground) / 255);
            return Color.FromRgb(red, green, blue);
        }

        private void ChannelsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removed items are detached and added items attached; the null-conditional calls skip
            // whichever list is missing, so a replacement handles both lists.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // A reset lists no old items, so every stored channel is detached and the current
                // contents attached again.
                UnsubscribeFromChannelCollection(_iterators.Keys.ToList());
                SubscribeToChannelCollection(_channels);
            }
            else
            {
                UnsubscribeFromChannelCollection(e.OldItems?.Cast<IZenneTraOscChannel>());
                SubscribeToChannelCollection(e.NewItems?.Cast<IZenneTraOscChannel>());
            }
            Container.SetNeedsRedraw();
        }

        /// <summary>
        /// Throws if the channel has no entry in _iterators.
        /// </summary>
        private void UnsubscribeChannel(IZenneTraOscChannel channel)
        {
            // The handler is removed from the series the iterator was built on, not from
            // channel.DataSeries, so the right series is detached even after the channel has
            // already swapped in a new one.
            _iterators[channel].StartIterator.DataSeries.PropertyChanged -= DataSeriesPropertyChanged;
            channel.PropertyChanged -= ChannelPropertyChanged;
            _iterators.Remove(channel);
        }

        private void UnsubscribeFromChannelCollection(IEnumerable<IZenneTraOscChannel> channels)
        {
            if (channels != null)
            {
                foreach (var channel in channels)
                {
                    UnsubscribeChannel(channel);
                }
            }
        }

        /// <summary>
        /// Iterators are placed on the current viewport before being stored; Add throws for a
        /// channel that already has an entry, so a channel must not be subscribed twice.
        /// </summary>
        private void SubscribeChannel(IZenneTraOscChannel channel)
        {
            var channelIterators = new ChannelIterators(channel);
            channelIterators.StartIterator.FindLastLessOrEqual(ViewPortWorld.StartTime);
            channelIterators.EndIterator.FindFirstEqualOrGreater(ViewPortWorld.EndTime);
            {
                var historyCount = Math.Min(Container.HistorySeriesShown, channelIterators.HistoryStartInterators.Count);
                for (int i = 0; i < historyCount; i++)
                {
                    channelIterators.HistoryStartInterators[i].FindLastLessOrEqual(ViewPortWorld.StartTime);
                    channelIterators.HistoryEndInterators[i].FindFirstEqualOrGreater(ViewPortWorld.EndTime);
                }
            }
            _iterators.Add(channel, channelIterators);
            channel.PropertyChanged += ChannelPropertyChanged;
            channel.DataSeries.PropertyChanged += DataSeriesPropertyChanged;
        }

        private void SubscribeToChannelCollection(IEnumerable<IZenneTraOscChannel> channels)
        {
            if (channels != null)
            {
                foreach (var channel in channels)
                {
                    SubscribeChannel(channel);
                }
            }
        }

        private void ChannelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A replaced series invalidates the stored iterators, so the channel is detached from
            // the old series and attached again to build iterators on the new ones.
            if (e.PropertyName == "DataSeries"
                || e.PropertyName == "HistoricalDataSeries")
            {
                var channel = (IZenneTraOscChannel)sender;
                UnsubscribeChannel(channel);
                SubscribeChannel(channel);
            }
            Container.SetNeedsRedraw();
        }

        private void DataSeriesPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Series notifications may come from another thread; they are posted to the UI thread
            // with the same arguments and handled there, because the viewport and the bitmap
            // belong to that thread.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(() => { DataSeriesPropertyChanged(sender, e); }));
                return;
            }

            var series = (IZenneTraOscDataSeries)sender;

            // The newest sample time over all channels decides the scrolling, not just the series
            // that raised the event.
            var lastSampleTime = Container.GetMaxLastTimeSample();
            if (AutoScroll)
            {
                if (lastSampleTime > ViewPortWorld.EndTime)
                {
                    // The viewport moves right by the overshoot; with EndTime 10 and a last sample
                    // at 10.5 it shifts by 0.5, so the newest sample lands on the right edge.
                    ViewPortWorld = ViewPortWorld.Offset(lastSampleTime - ViewPortWorld.EndTime);
                }
            }
            else
            {
                // When not panning or selecting and the newest sample is still before the right
                // edge, following the live data resumes.
                if (!Panning && !Container.GlobalSelecting && lastSampleTime < ViewPortWorld.EndTime)
                {
                    AutoScroll = true;
                }
            }

            Container.SetNeedsRedraw();
        }

        private void ViewPortContainerSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The bitmap is sized in device pixels so each bitmap pixel maps to one screen pixel;
            // fractional sizes are truncated.
            Size size = GetElementPixelSize(this);
            _writeableBmp = BitmapFactory.New((int)size.Width, (int)size.Height);
            ImageViewport.Source = _writeableBmp;
            Container.SetNeedsRedraw();
        }

        private void DrawDataSeries(WriteableBitmap bitmap, IZenneTraOscDataSeries points, double min, double max,
            Color color, IZenneTraOscDataSeriesIterator startIterator, IZenneTraOscDataSeriesIterator endIterator)
        {
            if (points.Length < 2) return;

            // A flat range is widened so the divisor is not zero and the trace sits in the middle;
            // min = max = 5 becomes 4 to 6.
            if (min == max)
            {
                min -= 1;
                max += 1;
            }
            var deltaYMinMax = max - min;

            RectC drawArea = new RectC(ViewPortWorld.StartTime, min, ViewPortWorld.Width, deltaYMinMax); //x-y dimensions to draw
            startIterator.FindLastLessOrEqual(drawArea.Left);
            endIterator.FindFirstEqualOrGreater(drawArea.Right);

            // Maps time to x = (t - StartTime) * bitmapWidth / Width and value to y = bitmapHeight
            // - (v - min) * bitmapHeight / range, flipping y so larger values go up; with Width
            // 10, StartTime 0, a 500 by 200 bitmap and range -1 to 1, the sample (5, 0) maps to
            // (250, 100).
            var matrix = new Matrix(bitmap.Width / drawArea.Width, 0,
                0, -bitmap.Height / deltaYMinMax,
                -ViewPortWorld.StartTime * bitmap.Width / ViewPortWorld.Width, bitmap.Height + min * bitmap.Height / deltaYMinMax);

            // The walk uses a clone, so the stored start iterator keeps its position for the next
            // draw.
            var iterator = startIterator.Clone();
            Point lastPoint = iterator.ValueRef.ToPoint();
            int lastPointX = 0;
            int lastPointY = 0;
            int minPointY = 0;
            int maxPointY = 0;
            bool drawMinMax = false;

            bool lastPointValid = false;

            // Each step takes the segment from the previous sample to the current one; segments
            // that LineClipping rejects for the draw area are skipped.
            while (iterator.MoveNext())
            {
                Point curPoint = iterator.ValueRef.ToPoint();
                if (drawArea.LineClipping(lastPoint, curPoint)) //clipping
                {
                    var mappedPointTemp = matrix.Transform(curPoint);
                    int curPointX = (int)mappedPointTemp.X;
                    int curPointY = (int)mappedPointTemp.Y;

                    // After a rejected segment, or on the first one, the previous sample has no
                    // pixel position yet and is mapped here.
                    if (lastPointValid == false)
                    {
                        var mappedPointLastTemp = matrix.Transform(lastPoint);
                        lastPointX = (int)mappedPointLastTemp.X;
                        lastPointY = (int)mappedPointLastTemp.Y;
                    }

                    // Samples that fall in the same pixel column are gathered into a minimum and
                    // maximum y instead of drawing many zero-width lines; y values 40, 55 and 30
                    // in column 120 become one vertical line from 30 to 55.
                    if (lastPointValid && lastPointX == curPointX)
                    {
                        if (drawMinMax == false)
                        {
                            if (lastPointY < curPointY)
                            {
                                minPointY = lastPointY;
                                maxPointY = curPointY;
                            }
                            else
                            {
                                minPointY = curPointY;
                                maxPointY = lastPointY;
                            }
                            drawMinMax = true;
                        }
                        else
                        {
                            if (curPointY > maxPointY)
                            {
                                maxPointY = curPointY;
                            }
                            else if (curPointY < minPointY)
                            {
                                minPointY = curPointY;
                            }
                        }
                    }
                    else
                    {
                        // line from last point to current
                        if (drawMinMax)
                        {
                            // A pending column span is drawn before the line leaves that column.
                            bitmap.DrawLineAa(lastPointX, minPointY, lastPointX, maxPointY, color, 3);
                            drawMinMax = false;
                        }
                        // Lines are drawn antialiased with a thickness of 3.
                        bitmap.DrawLineAa(lastPointX, lastPointY, curPointX, curPointY, color, 3);
                    }
                    lastPointX = curPointX;
                    lastPointY = curPointY;
                    lastPointValid = true;
                }
                else
                {
                    // A rejected segment breaks the trace, so the next accepted one starts from a
                    // freshly mapped point and any pending column span is drawn now.
                    lastPointValid = false;
                    if (drawMinMax)
                    {
                        bitmap.DrawLineAa(lastPointX, minPointY, lastPointX, maxPointY, color, 3);
                        drawMinMax = false;
                    }
                }
                lastPoint = curPoint;
                // The walk stops on reaching the end iterator, which sits on the first sample at
                // or after the right edge, so the segment crossing that edge is still drawn.
                if (iterator.Equals(endIterator))
                    break;
            }
            if (drawMinMax)
            {
                bitmap.DrawLineAa(lastPointX, minPointY, lastPointX, maxPointY, color, 3);
            }
        }

        private void DrawTimeGuideLines(WriteableBitmap bitmap)
        {
            //calculate line spacing in terms of the X coordinate
            double t1 = Math.Round(ViewPortWorld.EndTime);
            // Tick spacing is twice the width of the label for the rounded end time; the view
            // width divided by that spacing gives the most ticks that fit, at least 1.
            var size = _textBoxForCalc.MeasureString(t1.ToString());
            var width = size.Width * 2;
            double maxTickCount = ActualWidth / width;
            if (maxTickCount > Int32.MaxValue)
                maxTickCount = Int32.MaxValue;
            var maxTickCountInt = (int)maxTickCount;
            if (maxTickCountInt <= 0)
                maxTickCountInt = 1;
            var timeBase = ViewPortWorld.Width / maxTickCountInt;

            // The time step is rounded to a power of ten; with Width 1000, a view 800 wide and
            // labels 40 wide, 10 ticks fit, the step is 100 and the exponent is 2.
            var exp = Math.Round(Math.Log10(timeBase));
            // An exponent at or below 0 means labels need decimals, so the label is measured again
            // with a format built from a resource string and |exp|+1 digits, and the step is
            // recomputed.
            if (exp <= 0)
            {
                t1 = Math.Round(ViewPortWorld.EndTime);
                size = _textBoxForCalc.MeasureString(t1.ToString(CustomResource.MideRenView_DrawTimeGuideLines_F + ((int)(Math.Abs(exp) + 1)).ToString()));
                width = size.Width * 2;
                maxTickCount = ActualWidth / width;
                if (maxTickCount > Int32.MaxValue)
                    maxTickCount = Int32.MaxValue;
                maxTickCountInt = (int)maxTickCount;
                if (maxTickCountInt <= 0)
                    maxTickCountInt = 1;
                timeBase = ViewPortWorld.Width / maxTickCountInt;

                exp = Math.Round(Math.Log10(timeBase));
            }

            timeBase = Math.Pow(10, exp);

            // If the power of ten gives fewer than half the ticks that fit, the step is halved; if
            // it gives more than 1.5 times as many, it is doubled. In the example above, 10 ticks
            // lies between 5 and 15, so the step stays 100.
            if ((ViewPortWorld.Width / timeBase) < (maxTickCountInt / 2))
            {
                timeBase /= 2;
            }
            else if ((ViewPortWorld.Width / timeBase) > (maxTickCountInt * 1.5))
            {
                timeBase *= 2;
            }

            var h = bitmap.Height;
            var w = bitmap.Width;

            // Only the x mapping of this matrix matters; it converts a time to a bitmap column.
            var matrix = new Matrix(
                w / ViewPortWorld.Width,
                0,
                0,
                -1,
                -ViewPortWorld.StartTime * w / ViewPortWorld.Width,
                h);
            // The first multiple of the step at or after StartTime, less one step, so the ticks
            // start left of the edge; with StartTime 130 and step 100, ticks start at 100 and go
            // on while below EndTime + 100, and only those up to EndTime are drawn as lines.
            var startTime = Math.Ceiling((ViewPortWorld.StartTime / timeBase)) * timeBase;
            List<(double, double)> xTimeTicks = new List<(double, double)>();
            startTime -= timeBase;
            for (; startTime < ViewPortWorld.EndTime + timeBase; startTime += timeBase)
            {
                var p = new Point(startTime, 0);
                p = matrix.Transform(p);
                // Each tick records its x position in view units, taken before the edge clamp,
                // together with its time.
                xTimeTicks.Add((BmpToMousePoint(p).X, startTime));
                // Ticks past the end time are only published, not drawn.
                if (startTime > ViewPortWorld.EndTime)
                    continue;
                // A line exactly on the right edge is moved onto the last column so it stays
                // visible.
                if (p.X >= bitmap.Width)
                    p.X = bitmap.Width - 1;
                bitmap.DrawLineDotted((int)p.X, 0, (int)p.X, (int)bitmap.Height, 5, 10, Container.TickLineColor);
            }
            // Listeners get the full list of ticks, including those just outside the view.
            TimeTicksChanged?.Invoke(this, new TimeTicksChangedEventArgs()
            {
                TimeTicks = xTimeTicks
            });
        }

        private void DrawHorizontalGuideLines(WriteableBitmap bitmap)
        {
            var tickCount = VerticalTickCount;
            // The lines are spread evenly from the top to the bottom of the bitmap; the last one
            // would fall at y = Height, off the bitmap, so it moves up one pixel. With height 200
            // and 5 ticks, lines sit at 0, 50, 100, 150 and 199.
            var delta = bitmap.Height / (tickCount - 1);
            for (int i = 0; i < tickCount; i++)
            {
                int p = (int)(i * delta);
                if (i == tickCount - 1)
                    p--;
                bitmap.DrawLineDotted(0, p, (int)bitmap.Width, p, 5, 10, Container.TickLineColor);
            }
        }

        private Point BmpToMousePoint(Point bmpPoint)
        {
            // Reverses the Fill stretch; a bitmap 1500 pixels wide shown 1000 units wide maps x
            // 300 to 200.
            double screenX = bmpPoint.X * this.ImageViewport.ActualWidth / ImageViewport.Source.Width;
            double screenY = bmpPoint.Y * this.ImageViewport.ActualHeight / ImageViewport.Source.Height;
            return new Point(screenX, screenY);
        }

        // Limit given point inside ViewPort
        private Point LimitPointIntoImageViewSize(Point point)
        {
            // The result lies between 0 and one less than the view's own ActualWidth and
            // ActualHeight.
            double x = point.X;
            double y = point.Y;
            if (x < 0)
                x = 0;
            if (y < 0)
                y = 0;
            if (x >= this.ActualWidth)
                x = this.ActualWidth - 1;
            if (y >= this.ActualHeight)
                y = this.ActualHeight - 1;
            return new Point(x, y);
        }

        private Size GetElementPixelSize(UIElement element)
        {
            Matrix transformToDevice;
            // The device transform comes from the view's presentation source; before the view is
            // connected to one, a temporary HwndSource is created to read the transform and then
            // disposed.
            PresentationSource source = PresentationSource.FromVisual(element);
            if (source != null)
                transformToDevice = source.CompositionTarget.TransformToDevice;
            else
            {
                using (var hwndSource = new HwndSource(new HwndSourceParameters()))
                    transformToDevice = hwndSource.CompositionTarget.TransformToDevice;
            }
            // An element with no desired size yet is measured with unlimited space first.
            if (element.DesiredSize == new Size())
                element.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
            // Converts the layout size to pixels; at a 1.25 scale an 800 by 400 size becomes 1000
            // by 500.
            return ((Size)transformToDevice.Transform((Vector)element.RenderSize));
        }

        /// <summary>
        /// Holds one start and one end iterator for the live series plus one pair per history
        /// series, where index i in both lists belongs to HistoricalDataSeries[i]. Because the
        /// struct only holds references, copies read out of the dictionary position the same
        /// iterator objects that Draw later uses.
        /// </summary>
        private readonly struct ChannelIterators
        {
            public IZenneTraOscDataSeriesIterator StartIterator { get; }
            public IZenneTraOscDataSeriesIterator EndIterator { get; }
            public List<IZenneTraOscDataSeriesIterator> HistoryStartInterators { get; }
            public List<IZenneTraOscDataSeriesIterator> HistoryEndInterators { get; }

            public ChannelIterators(IZenneTraOscChannel channel)
            {
                StartIterator = channel.DataSeries.GetIterator();
                EndIterator = channel.DataSeries.GetIterator();
                HistoryStartInterators = new List<IZenneTraOscDataSeriesIterator>();
                HistoryEndInterators = new List<IZenneTraOscDataSeriesIterator>();
                // A pair is built for every history series, although only the first
                // HistorySeriesShown are positioned and drawn.
                for (int i = 0; i < channel.HistoricalDataSeries.Count; i++)
                {
                    HistoryStartInterators.Add(channel.HistoricalDataSeries[i].GetIterator());
                    HistoryEndInterators.Add(channel.HistoricalDataSeries[i].GetIterator());
                }
            }
        }
    }
}
