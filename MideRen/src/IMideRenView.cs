namespace MideRen {
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    /// <summary>
    /// The context inteface for an oscilloscope view.
    /// The oscilloscope view(s) are the collection of rendering methods, in the case of this library:
    /// <see cref="MideRenView" /> and <see cref="ZenneTraDataAxisView" />
    /// </summary>
    internal interface IMideRenView {
        /// <summary>
        /// Mouse moved event
        /// </summary>
        event MouseMovedEventHandler MouseMoved;
        /// <summary>
        /// Time ticks changed event
        /// </summary>
        event TimeTicksChangedEventHandler TimeTicksChanged;
        /// <summary>
        /// Viewport changed event
        /// </summary>
        event ViewPortChangedEventHandler ViewPortWorldChanged;
        /// <summary>
        /// The world viewport to display.
        /// </summary>
        ZenneTraViewPort ViewPortWorld { get; }
        /// <summary>
        /// The oscilloscope channels that will be drawn.
        /// </summary>
        ReadOnlyObservableCollection<IZenneTraOscChannel> Channels { get; set; }
        /// <summary>
        /// Whether the user is currently selecting an area.
        /// </summary>
        bool Selecting { get; }
    }
}
