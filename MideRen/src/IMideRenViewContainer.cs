namespace MideRen {
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Media;
    using global::MideRen.Properties;
    /// <summary>
    /// The context interface for an <see cref="IMideRenView" />
    /// </summary>
    internal interface IMideRenViewContainer {
        /// <summary>
        /// Whether auto scroll is enabled.
        /// </summary>
        bool AutoScroll { get; set; }
        /// <summary>
        /// Whether the panner is active.
        /// </summary>
        bool Panning { get; set; }
        /// <summary>
        /// Whether any view is actively selecting.
        /// </summary>
        bool GlobalSelecting { get; set; }
        /// <summary>
        /// Whether the mouse is currently positioned over the oscilloscope.
        /// </summary>
        bool MouseOver { get; set; }
        /// <summary>
        /// The world viewport to display.
        /// </summary>
        ZenneTraViewPort ViewPortWorld { get; set; }
        /// <summary>
        /// The number of series historically displayed on the oscilloscope.
        /// </summary>
        int HistorySeriesShown { get; set; }
        /// <summary>
        /// The background color.
        /// </summary>
        Color DrawingBackground { get; }
        /// <summary>
        /// The time axis color.
        /// </summary>
        Color TickLineColor { get; }
        /// <summary>
        /// The crosshair brush.
        /// </summary>
        SolidColorBrush Crosshair { get; }
        /// <summary>
        /// What is the maximum last time sample in any of the displayed data series.
        /// </summary>
        double GetMaxLastTimeSample();
        /// <summary>
        /// Do a mouse moved event in the context of a view.
        /// </summary>
        /// <param name="view">The view</param>
        /// <param name="selecting">Whether the view is currently in a selecting state.</param>
        void DoMouseMoved(IMideRenView view, bool selecting);
        /// <summary>
        /// Set that the display needs a re-redraw.
        /// </summary>
        void SetNeedsRedraw();
        /// <summary>
        /// Check if a re-draw is required, and reset the check value.
        /// </summary>
        /// <param name="checkValue">A check value object.</param>
        bool CheckNeedsRedraw(ref uint checkValue);
    }
}
