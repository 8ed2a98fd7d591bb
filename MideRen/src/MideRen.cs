using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace MideRen
{
  /// <summary>
  /// Oscilloscope View that synchronizes
  /// multiple oscilloscope views to the same
  /// time axis
  /// </summary>
  public class MideRen : Control, IMideRenViewContainer
  {
    /// <summary>
    /// Channels that compose the oscilloscope
    /// the channels are grouped in collections.
    /// Each collection is presented with an overlapping
    /// oscilloscope view.
    /// </summary>
    public static readonly DependencyProperty ChannelCollectionsProperty = DependencyProperty.Register(nameof(ChannelCollections), typeof(ReadOnlyObservableCollection<ReadOnlyObservableCollection<IZenneTraOscChannel>>), typeof(MideRen), new PropertyMetadata(ChannelCollectionsChangedCallback));

    /// <summary>
    /// Time axis labels foreground
    /// </summary>
    public static readonly DependencyProperty TimeLabelsForegroundProperty = DependencyProperty.Register("TimeLabelsForeground", typeof(Brush), typeof(MideRen), new PropertyMetadata(TimeLabelsForegroundChangedCallback));

    /// <summary>
    /// Crosshair
    /// </summary>
    public static readonly DependencyProperty CrosshairProperty = DependencyProperty.Register(Properties.Resources.MideRenView_MideRenView_Crosshair, typeof(SolidColorBrush), typeof(MideRen), new PropertyMetadata((new SolidColorBrush(Color.FromArgb(0xE6, 0xFF, 0xFF, 0x00))), SetNeedRedrawOnPropertyChange) );
    /// <summary>
    /// Legend test foreground
    /// </summary>
    public static readonly DependencyProperty LegendForegroundProperty = DependencyProperty.Register("LegendForeground", typeof(SolidColorBrush), typeof(MideRen), new PropertyMetadata(new SolidColorBrush(Colors.White)));

    /// <summary>
    /// Background color
    /// </summary>
    public static readonly DependencyProperty DrawingBackgroundProperty = DependencyProperty.Register("DrawingBackground", typeof(Color), typeof(MideRen), new PropertyMetadata(new Color() {A = 0xff, R = 20, G = 20, B = 20 }, SetNeedRedrawOnPropertyChange));

    /// <summary>
    /// X,Y axis tick lines color
    /// </summary>
    public static readonly DependencyProperty TickLineColorProperty = DependencyProperty.Register("TickLineColor", typeof(Color), typeof(MideRen), new PropertyMetadata(new Color() { A = 0x7F, R = 127, G = 127, B = 127 }, SetNeedRedrawOnPropertyChange));

    public static readonly DependencyProperty ViewPortProperty = DependencyProperty.Register(nameof(ViewPort), typeof(ZenneTraViewPort), typeof(MideRen), new PropertyMetadata(new ZenneTraViewPort(0, 60e3), ViewPortChangedCallback));

    readonly Grid _oscGrid = new Grid();

    /// <summary>
    /// List of columns and rows composition
    /// </summary>
    readonly List<OscilloscopeViewComposition> _viewCompositionList = new List<OscilloscopeViewComposition>();

    private bool _autoScroll = true;
    private bool _panning;
    private int _historySeriesShown = 10;
    private bool _globalSelecting;
    private bool _mouseOver;
    private uint _needsRedrawValue;

    const int RowsPerViewComposition = 3;   // Data Axes, Oscilloscope, Time Axis+Spacer
    const int ViewRowOffset = 1;            // First row is blank
    const int DataAxesRowOffset = 1;        // Data axes offset within composition
    const int DataAxesColumn = 0;           // Data axes column index
    const int ViewColumn = 2;               // Column 1 is Spacer
    const int TimeAxisColumn = 2;
    const int TimeAxisRowOffset = 2;        // Time axis offset within a composition
    const int DataLegendColumn = 4;         // Data legend column index
    const int DataLegendRowOffset = 1;      // Data legend offset within composition
    const int TimeAxisRowHeight = 30;
    const int SpacerRowHeight = 7;

    static MideRen()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(MideRen), new FrameworkPropertyMetadata(typeof(MideRen)));
    }

    /// <summary>
    /// Constructor for the MideRen
    /// </summary>
    public MideRen()
    {
      SnapsToDevicePixels = true;

      _oscGrid.SnapsToDevicePixels = true;
      AddVisualChild(_oscGrid);
      AddLogicalChild(_oscGrid);

      _oscGrid.ColumnDefinitions.Add( new ColumnDefinition() { Width = GridLength.Auto } ); // Data Axes
      _oscGrid.ColumnDefinitions.Add( new ColumnDefinition() { Width = new GridLength(10) } ); // spacer
      _oscGrid.ColumnDefinitions.Add( new ColumnDefinition() { Width = new GridLength(3, GridUnitType.Star), MinWidth = 30 } ); // Plot
      _oscGrid.ColumnDefinitions.Add( new ColumnDefinition() { Width = new GridLength(10) } ); // spacer
      _oscGrid.ColumnDefinitions.Add( new ColumnDefinition() { Width = GridLength.Auto } ); // data legend

      Binding bind = new Binding( Properties.Resources.MideRen_MideRen_Background );
      bind.Source = this;
      BindingOperations.SetBinding(_oscGrid, BackgroundProperty, bind );

      if (DesignerProperties.GetIsInDesignMode(this))
      {
        CreateDesignTimeView();
      }
    }

    #region Properties

    /// <summary>
    /// Collection of display channels visible in the oscilloscope.
    /// Channels collections are arrayed in overlapping data views
    /// </summary>
    public ReadOnlyObservableCollection<ReadOnlyObservableCollection<IZenneTraOscChannel>> ChannelCollections
    {
      get { return (ReadOnlyObservableCollection<ReadOnlyObservableCollection<IZenneTraOscChannel>>)GetValue(ChannelCollectionsProperty); }
      set { SetValue(ChannelCollectionsProperty, value); }
    }

    /// <summary>
    /// Time axis labels text color
    /// </summary>
    [Bindable(true)]
    public Brush TimeLabelsForeground
    {
      get { return (Brush)GetValue(TimeLabelsForegroundProperty); }
      set { SetValue(TimeLabelsForegroundProperty, value); }
    }

    /// <summary>
    /// Legend text color
    /// </summary>
    [Bindable(true)]
    public SolidColorBrush LegendForeground
    {
      get { return (SolidColorBrush)GetValue(LegendForegroundProperty); }
      set { SetValue(LegendForegroundProperty, value); }
    }

    /// <summary>
    /// Mouse cursor crosshair
    /// </summary>
    [Bindable(true)]
    public SolidColorBrush Crosshair
    {
      get { return (SolidColorBrush)GetValue(CrosshairProperty); }
      set { SetValue(CrosshairProperty, value); }
    }

    /// <summary>
    /// Background
    /// </summary>
    [Bindable(true)]
    public Color DrawingBackground
    {
      get { return (Color)GetValue(DrawingBackgroundProperty); }
      set { SetValue(DrawingBackgroundProperty, value); }
    }

    /// <summary>
    /// Color of X, Y axis grid tick lines
    /// </summary>
    [Bindable(true)]
    public Color TickLineColor
    {
      get { return (Color)GetValue(TickLineColorProperty); }
      set { SetValue(TickLineColorProperty, value); }
    }

    /// <summary>
    /// View port containing the portion of the data to display
    /// </summary>
    [Bindable(true)]
    public ZenneTraViewPort ViewPort
    {
      get { return (ZenneTraViewPort)GetValue(ViewPortProperty); }
      set { SetValue(ViewPortProperty,value); }
    }

    /// <summary>
    /// When true, the plot is auto-scrolling to show the latest data.
    /// </summary>
    bool IMideRenViewContainer.AutoScroll
    {
      get { return _autoScroll; }
      set { _autoScroll = value; }
    }

    /// <summary>
    /// True when we are panning with the mouse
    /// </summary>
    bool IMideRenViewContainer.Panning
    {
      get { return _panning; }
      set { _panning = value; }
    }

    /// <summary>
    /// View port on time and measurement axes in display world coordinates.
    /// </summary>
    ZenneTraViewPort IMideRenViewContainer.ViewPortWorld
    {
      get { return this.ViewPort; }
      set { this.ViewPort = value; }
    }

    /// <summary>
    /// Some selection action has been initiated by the user by
    /// clicking on a part of the view. IMideRenView can
    /// use this member to display global selection features.
    /// </summary>
    bool IMideRenViewContainer.GlobalSelecting
    {
      get { return _globalSelecting; }
      set { _globalSelecting = value; }
    }

    /// <summary>
    /// Mouse is hovering over its host view
    /// </summary>
    bool IMideRenViewContainer.MouseOver
    {
      get { return _mouseOver; }
      set {
        _mouseOver = value;
        ((IMideRenViewContainer)this).SetNeedsRedraw();
      }
    }

    /// <summary>
    /// Number of historical data series to display simultaneously on every channel
    /// </summary>
    int IMideRenViewContainer.HistorySeriesShown
    {
      get { return _historySeriesShown; }
      set {
        _historySeriesShown = value;
        ((IMideRenViewContainer)this).SetNeedsRedraw();
      }
    }
    #endregion

    /// <summary>
    /// The only visual child is the main grid that contains all the information
    /// </summary>
    protected override int VisualChildrenCount => 1;

    /// <summary>
    /// Retrieves the last X value of the channel samples across all channels.
    /// </summary>
    double IMideRenViewContainer.GetMaxLastTimeSample()
    {
      double maxLastTimeStamp = 0;

      foreach (var composition in _viewCompositionList)
      {
        foreach (var channel in composition.View.Channels)
        {
          foreach (var series in channel.HistoricalDataSeries)
          {
            if (maxLastTimeStamp < series.LastTimeSample)
            {
              maxLastTimeStamp = series.LastTimeSample;
            }
          }

          if (maxLastTimeStamp < channel.DataSeries.LastTimeSample)
          {
            maxLastTimeStamp = channel.DataSeries.LastTimeSample;
          }
        }
      }

      return maxLastTimeStamp;
    }

    /// <summary>
    /// Increments a monotonically increasing number that can
    /// serve to decide whether we need to redraw a view
    /// </summary>
    void IMideRenViewContainer.SetNeedsRedraw()
    {
      ++_needsRedrawValue;
    }

    /// <summary>
    /// Test whether we need to redraw the contents of this view
    /// </summary>
    bool IMideRenViewContainer.CheckNeedsRedraw(ref uint checkValue)
    {
      if (checkValue != _needsRedrawValue)
      {
        checkValue = _needsRedrawValue;
        return true;
      }
      return false;
    }

    /// <summary>
    /// Schedule an update of all the view compositions to adjust
    /// the selection crosshair to the specified view
    /// </summary>
    void IMideRenViewContainer.DoMouseMoved(IMideRenView view, bool selecting)
    {
      foreach ( var composition in _viewCompositionList )
      {
        bool forceSelectingState = selecting && (composition.View == view);
        foreach (var child in composition.DataAxesStackPanel.Children)
        {
          (child as DataAxis)?.DoMouseMoved( ((IMideRenViewContainer)this).MouseOver, forceSelectingState );
        }
      }
      int idx = _viewCompositionList.Count - 1;
      if (idx >= 0)
      {
        _viewCompositionList[idx].TimeAxis?.DoMouseMoved(
          ((IMideRenViewContainer)this).MouseOver,
          ((IMideRenViewContainer)this).GlobalSelecting);
      }
    }

    /// <summary>
    /// Retrieve a visual child
    /// </summary>
    protected override Visual GetVisualChild(int index)
    {
      return _oscGrid;
    }

    /// <summary>
    /// Measure the size of that control
    /// </summary>
    /// <param name="availableSize">Desired available size</param>
    /// <returns>Actual size this control </returns>
    protected override Size MeasureOverride(Size availableSize)
    {
      _oscGrid.Measure(availableSize);
      return _oscGrid.DesiredSize;
    }

    /// <summary>
    /// Arrange the view within the specified space
    /// </summary>
    /// <param name="finalSize">The size layout wants us to be</param>
    /// <returns>The size we want to be</returns>
    protected override Size ArrangeOverride(Size finalSize)
    {
      _oscGrid.Arrange(new Rect( 0, 0, finalSize.Width, finalSize.Height ));
      return _oscGrid.RenderSize;
    }


    /// <summary>
    /// One or more channel collections have changed
    /// </summary>
    private static void ChannelCollectionsChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      MideRen view = sender as MideRen;

      var oldChannelCollections = e.OldValue as ReadOnlyObservableCollection<ReadOnlyObservableCollection<IZenneTraOscChannel>>;
      if (oldChannelCollections != null)
      {
        ((INotifyCollectionChanged)oldChannelCollections).CollectionChanged -= view.ChannelsCollectionsChanged;
        view.UnsubscribeFromChannelCollections(oldChannelCollections);        
      }

      var newChannelCollections = e.NewValue as ReadOnlyObservableCollection<ReadOnlyObservableCollection<IZenneTraOscChannel>>;
      if (newChannelCollections != null)
      {
        ((INotifyCollectionChanged)newChannelCollections).CollectionChanged += view.ChannelsCollectionsChanged;
        view.SubscribeToChannelCollections(newChannelCollections);
      }

      view.UpdateOscilloscopeViews();
    }



    /// <summary>
    /// Time labels foreground color has been changed
    /// </summary>
    private static void TimeLabelsForegroundChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      MideRen zennetra = sender as MideRen;
      foreach ( var composition in zennetra._viewCompositionList)
      {
        composition.TimeAxis?.SetValue(TimeAxis.ForegroundProperty, e.NewValue);
      }
    }

    /// <summary>
    /// Generic callback that invalidates this control
    /// </summary>
    private static void SetNeedRedrawOnPropertyChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      IMideRenViewContainer oscilloscope = sender as IMideRenViewContainer;
      oscilloscope.SetNeedsRedraw();
    }

    private static void ViewPortChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      IMideRenViewContainer oscilloscope = sender as IMideRenViewContainer;
      oscilloscope.SetNeedsRedraw();
    }
    #region Channels Events and collections handlers
    /// <summary>
    /// There were changes to the channel collection
    /// </summary>
    private void ChannelsCollectionsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (e.Action == NotifyCollectionChangedAction.Reset)
      {
        UnsubscribeFromChannelCollections(_viewCompositionList.Select(composition => composition.View.Channels).Where(channels => channels != null));
        UnsubscribeFromChannelCollections(ChannelCollections);
        SubscribeToChannelCollections(ChannelCollections);
      }
      UnsubscribeFromChannelCollections(e.OldItems?.Cast<ReadOnlyObservableCollection<IZenneTraOscChannel>>());
      SubscribeToChannelCollections(e.NewItems?.Cast<ReadOnlyObservableCollection<IZenneTraOscChannel>>());
      UpdateOscilloscopeViews();
    }

    /// <summary>
    /// Unsubscribe from the channel while iterating through a collection
    /// </summary>
    private void UnsubscribeFromChannelCollections(IEnumerable<ReadOnlyObservableCollection<IZenneTraOscChannel>> channelCollections)
    {
      if (channelCollections != null)
      {
        foreach ( var channelCollection in channelCollections)
        {
          ((INotifyCollectionChanged)channelCollection).CollectionChanged -= this.ChannelCollectionChanged;
        }
      }
    }

    /// <summary>
    /// Subscribe to the channel while iterating through a collection
    /// </summary>
    private void SubscribeToChannelCollections(IEnumerable<ReadOnlyObservableCollection<IZenneTraOscChannel>> channelCollections)
    {
      if (channelCollections != null)
      {
        foreach (var channelCollection in channelCollections)
        {
          ((INotifyCollectionChanged)channelCollection).CollectionChanged += this.ChannelCollectionChanged;
        }
      }
    }

    /// <summary>
    /// When an item is added or removed from a channel collection, we need to update the display.
    /// In this version of the software where there are a fixed list of channels, we really
    /// only need to adapt the view to the collections upon initialization
    /// </summary>
    private void ChannelCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      UpdateOscilloscopeViews();
    }

    /// <summary>
    /// Update the oscilloscope views to reflect the channel collections
    /// </summary>
    private void UpdateOscilloscopeViews()
    {
      var channelCollections = this.GetValue(ChannelCollectionsProperty) as ReadOnlyObservableCollection<ReadOnlyObservableCollection<IZenneTraOscChannel>> ??
        new ReadOnlyObservableCollection<ReadOnlyObservableCollection<IZenneTraOscChannel>>(new ObservableCollection<ReadOnlyObservableCollection<IZenneTraOscChannel>>());

      int counter = 0;
      for ( ; counter < channelCollections.Count; counter++ )
      {
        if (counter > _viewCompositionList.Count-1)
        {
          _viewCompositionList.Add( new OscilloscopeViewComposition(this));
          _viewCompositionList[_viewCompositionList.Count - 1].View.PropertyChanged += ViewPropertyChanged;
        }

        _viewCompositionList[counter].Update(this, counter, channelCollections[counter], counter == channelCollections.Count - 1);
      }

      // For the remainder of the compositions, we remove
      for (int i = _viewCompositionList.Count - 1; i>= counter; i--)
      {
        _viewCompositionList[i].View.PropertyChanged -= ViewPropertyChanged;
        _viewCompositionList[i].Cleanup(this);
      }

      // CLeanup
      _viewCompositionList.RemoveRange(counter, _viewCompositionList.Count - counter);

      ((IMideRenViewContainer)this).SetNeedsRedraw();
    }

    #endregion

    /// <summary>
    /// One of the oscilloscope views changed
    /// </summary>
    void ViewPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
    }


    #region Design Time Stuff
    /// <summary>
    /// Creates an initial view to see something in design-time
    /// </summary>
    void CreateDesignTimeView()
    {
      Random rand = new Random();
      var channels = new ObservableCollection<IZenneTraOscChannel>() { new ZenneTraChannel() };
      var series = channels[0].DataSeries;
      (channels[0] as ZenneTraChannel).Min = -300;
      (channels[0] as ZenneTraChannel).Max = 300;
      (channels[0] as ZenneTraChannel).Color = Color.FromRgb(0, 255, 255);

      double randY = 0;
      for (int i = 0; i <= 50000; i++)
      {
        var xValue = i * 2000.0 / 50.0;
        randY += ((rand.NextDouble() - 0.5) - (randY/1000)) * 200;

        series.AddData(xValue, randY);

      }


      var roChannels = new ReadOnlyObservableCollection<IZenneTraOscChannel>(channels);

      ObservableCollection<ReadOnlyObservableCollection<IZenneTraOscChannel>> channelCollection = new ObservableCollection<ReadOnlyObservableCollection<IZenneTraOscChannel>>() { roChannels };

      ChannelCollections = new ReadOnlyObservableCollection<ReadOnlyObservableCollection<IZenneTraOscChannel>>(channelCollection );

    }

    /// <summary>
    /// Channel implementation for design time
    /// </summary>
    private class ZenneTraChannel : IZenneTraOscChannel, INotifyPropertyChanged
    {
      public event PropertyChangedEventHandler PropertyChanged;

      public string Description { get; set; }
      public IZenneTraOscDataSeries DataSeries { get; } = new ZenneTraOscDataSeries();

      public IReadOnlyList<IZenneTraOscDataSeries> HistoricalDataSeries => _historyDataSeries;
      readonly List<ZenneTraOscDataSeries> _historyDataSeries = new List<ZenneTraOscDataSeries>();

      public double Min { get; set; }
      public double Max { get; set; }
      public Color Color { get; set; }
      bool IZenneTraOscChannel.BoundToChannel { get; }


      protected void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
      {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
      }


    }
    #endregion

    /// <summary>
    /// Collection of objects that compose a view to include time axis,
    /// data legends, and the layers of overlapped data view.
    /// </summary>
    private class OscilloscopeViewComposition
    {

      /// <summary>
      /// Create the objects composing a view
      /// </summary>
      /// <param name="owner">The oscilloscope owning this view</param>
      public OscilloscopeViewComposition(MideRen owner)
      {
        View = new MideRenView(owner, DataAxesStackPanel);

        // Create a row of a height of 7 pixels
        int compositionRowBase = owner._oscGrid.RowDefinitions.Count;
        owner._oscGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(SpacerRowHeight) });

        // Create a row taking all space available
        owner._oscGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star), MinHeight = TimeAxisRowHeight });

        owner._oscGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(SpacerRowHeight) });

        DataAxesStackPanel.Orientation = Orientation.Horizontal;
        DataAxesStackPanel.HorizontalAlignment = HorizontalAlignment.Right;
        Grid.SetColumn(DataAxesStackPanel, DataAxesColumn);
        Grid.SetRow(DataAxesStackPanel, compositionRowBase + DataAxesRowOffset);

        Grid.SetColumn(View, ViewColumn);
        Grid.SetRow(View, compositionRowBase + ViewRowOffset);
        Grid.SetColumnSpan(View, 3);

        Grid.SetColumn(DataLegendGrid, DataLegendColumn);
        Grid.SetRow(DataLegendGrid, compositionRowBase + DataLegendRowOffset);

        Binding bind = new Binding(Properties.Resources.MideRenView_Legend_Background);
        bind.Source = owner;
        BindingOperations.SetBinding(DataLegendGrid, Grid.BackgroundProperty, bind );

        DataLegend.Orientation = Orientation.Vertical;
        DataLegendGrid.Children.Add(DataLegend);
        DataLegend.VerticalAlignment = VerticalAlignment.Top;
        owner._oscGrid.Children.Add(DataAxesStackPanel);
        owner._oscGrid.Children.Add(View);
        owner._oscGrid.Children.Add(DataLegendGrid);

      }

      /// <summary>
      /// Oscilloscope view for that particular collection of channels.
      /// </summary>
      public MideRenView View { get; }

      public ZenneTraOscDataAxisContainer DataAxesStackPanel { get; } = new ZenneTraOscDataAxisContainer();

      /// <summary>
      /// Data legend stack panel that can be cleared when
      /// channels change.
      /// </summary>
      StackPanel DataLegend { get; } = new StackPanel();

      /// <summary>
      /// Grid containing the channel data legend.
      /// This grid is an holder for the background color.
      /// </summary>
      Grid DataLegendGrid { get; } = new Grid();
       
      /// <summary>
      /// Time axis. We keep a reference to detach and release that axis when not needed.
      /// </summary>
      public TimeAxis TimeAxis { get; private set; }

      public void Update(MideRen owner, int position, ReadOnlyObservableCollection<IZenneTraOscChannel> channels, bool withTimeAxis)
      {
        View.Channels = channels;

        int counter = 0;

        for (; counter < channels.Count; counter++ )
        {
          if (counter > (DataAxesStackPanel.Children.Count-1))
          {
            var axis = new DataAxis( new Binding( Properties.Resources.MideRenView_MideRenView_Crosshair ) { Source = owner } );
            axis.SetContainer(DataAxesStackPanel);
            DataAxesStackPanel.Children.Add(axis);
          }

          if (counter > (DataLegend.Children.Count - 1))
          {
            StackPanel sp = new StackPanel() { Orientation = Orientation.Horizontal };
            Rectangle rect = new Rectangle() { Width = 12, Height = 12, Stroke = owner.LegendForeground, VerticalAlignment = VerticalAlignment.Center };
            Binding binding = new Binding("LegendForeground");
            binding.Source = owner;
            BindingOperations.SetBinding(rect, Rectangle.StrokeProperty, binding);
            sp.Children.Add(rect);
            (sp.Children[sp.Children.Count - 1] as Rectangle).Margin = new Thickness(10, 0, 0, 0);
            sp.Children.Add(new TextBlock());
            (sp.Children[sp.Children.Count - 1] as TextBlock).TextWrapping = TextWrapping.NoWrap;
            (sp.Children[sp.Children.Count - 1] as TextBlock).TextTrimming = TextTrimming.CharacterEllipsis;
            (sp.Children[sp.Children.Count - 1] as TextBlock).MinWidth = 100;
            (sp.Children[sp.Children.Count - 1] as TextBlock).MaxWidth = 200;
            (sp.Children[sp.Children.Count - 1] as TextBlock).VerticalAlignment = VerticalAlignment.Center;
            (sp.Children[sp.Children.Count - 1] as TextBlock).Margin = new Thickness(5, 0, 10, 0);
            BindingOperations.SetBinding((sp.Children[sp.Children.Count - 1] as TextBlock), TextBlock.ForegroundProperty, binding );

            DataLegend.Children.Add(sp);
            sp.Margin = new Thickness(0, 5, 0, 0);
          }

          (DataAxesStackPanel.Children[counter] as DataAxis).Channel = channels[counter];
          var brush = new SolidColorBrush(channels[counter].Color);
          Binding colorBind = new Binding( Properties.Resources.OscilloscopeViewComposition_Update_Color );
          colorBind.Source = channels[counter];
          BindingOperations.SetBinding(brush, SolidColorBrush.ColorProperty, colorBind );

          ((DataLegend.Children[counter] as StackPanel).Children[0] as Rectangle).Fill = brush;

          var legendDescriptionBind = new Binding( Properties.Resources.OscilloscopeViewComposition_Update_Description );
          legendDescriptionBind.Source = channels[counter];
          BindingOperations.SetBinding((DataLegend.Children[counter] as StackPanel).Children[1] as TextBlock, TextBlock.TextProperty, legendDescriptionBind );
        }

        // Do a clean-up of any remaining objects
        for (int cleaner = counter; cleaner < DataLegend.Children.Count; cleaner++)
        {
          if (DataAxesStackPanel.Children.Count > cleaner)
          {
            (DataAxesStackPanel.Children[cleaner] as DataAxis).Channel = null;
            (DataAxesStackPanel.Children[cleaner] as DataAxis).SetContainer(null);
          }
          (DataLegend.Children[cleaner] as StackPanel).Children.Clear();

        }
        DataAxesStackPanel.Children.RemoveRange( counter, DataAxesStackPanel.Children.Count - counter );
        DataLegend.Children.RemoveRange(counter, DataLegend.Children.Count - counter);

        RemoveBoundDataAxes();

        // Update Time Axis
        int timeAxisRow = RowsPerViewComposition * position + TimeAxisRowOffset;
        owner._oscGrid.RowDefinitions[timeAxisRow].Height = new GridLength(withTimeAxis ? TimeAxisRowHeight : SpacerRowHeight );
        if (withTimeAxis && (TimeAxis == null))
        {
          Binding bind = new Binding(Properties.Resources.MideRenView_MideRenView_Crosshair);
          bind.Source = owner;

          TimeAxis = new TimeAxis(bind);
          TimeAxis.SetValue(global::MideRen.TimeAxis.ForegroundProperty, owner.GetValue(MideRen.TimeLabelsForegroundProperty));
          TimeAxis.OscilloscopeView = View;
          Grid.SetColumn(TimeAxis, TimeAxisColumn);
          Grid.SetRow(TimeAxis, timeAxisRow);
          Grid.SetColumnSpan(TimeAxis, 3);
          owner._oscGrid.Children.Add(TimeAxis);
        }
        else if (!withTimeAxis && (TimeAxis != null))
        {
          TimeAxis.OscilloscopeView = null;
          owner._oscGrid.Children.Remove(TimeAxis);
          TimeAxis = null;
        }
      }

      /// <summary>
      /// Remove all the objects composing a view and detach events.
      /// </summary>
      public void Cleanup(MideRen owner)
      {
        for (int counter = 0; counter < DataAxesStackPanel.Children.Count; counter++)
        {
          (DataAxesStackPanel.Children[counter] as DataAxis).Channel = null;          
        }

        for (int counter = 0; counter < DataLegend.Children.Count; counter++)
        {
          (DataLegend.Children[counter] as StackPanel).Children.Clear();
        }

        DataLegend.Children.Clear();
        DataLegendGrid.Children.Clear();
        DataAxesStackPanel.Children.Clear();

        View.Channels = null;
        owner._oscGrid.Children.Remove(DataAxesStackPanel);
        owner._oscGrid.Children.Remove(View);
        owner._oscGrid.Children.Remove(DataLegendGrid);

        if (TimeAxis != null)
        {
          TimeAxis.OscilloscopeView = null;
          owner._oscGrid.Children.Remove(TimeAxis);
        }

        // Remove all rows corresponding to this composition
        int firstRow = Grid.GetRow(DataAxesStackPanel) - 1;
        owner._oscGrid.RowDefinitions.RemoveRange(firstRow, RowsPerViewComposition);
      }


      private void RemoveBoundDataAxes()
      {
        List<DataAxis> axes = new List<DataAxis>();
        foreach ( DataAxis axis in DataAxesStackPanel.Children)
        {
          if (axis.Channel.BoundToChannel)
          {
            axes.Add(axis);
          }
        }
        foreach ( DataAxis axis in axes)
        {
          DataAxesStackPanel.Children.Remove( axis );
        }
      }

    }
  }
}
