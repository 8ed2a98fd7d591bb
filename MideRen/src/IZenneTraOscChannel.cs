namespace MideRen {
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Media;
    /// <summary>
    /// An oscilloscope channel is a shell around a data series and provides the metadata for that channel.
    /// </summary>
    public interface IZenneTraOscChannel : INotifyPropertyChanged {
        /// <summary>
        /// The description of the channel.
        /// I.e. it's name.
        /// </summary>
        string Description { get; }
        /// <summary>
        /// The channel's current data series to be plotted.
        /// </summary>
        IZenneTraOscDataSeries DataSeries { get; }
        /// <summary>
        /// The channel's historical data series. May be zero length.
        /// </summary>
        IReadOnlyList<IZenneTraOscDataSeries> HistoricalDataSeries { get; }
        /// <summary>
        /// The minimum value, in the displayed range of the channel's
        /// <see cref="DataSeries" />.
        /// </summary>
        /// <returns>the minimum value to be displayed, in the channel's <see cref="DataSeries" /></returns>
        double Min { get; }
        /// <summary>
        /// The maximum value, in the displayed range of the channel's
        /// <see cref="DataSeries" />.
        /// </summary>
        /// <returns>the maximum value to be displayed, in the channel's <see cref="DataSeries" /></returns>
        double Max { get; }
        /// <summary>
        /// The channel bound mode
        /// </summary>
        bool BoundToChannel { get; }
        /// <summary>
        /// The color to draw the channel
        /// </summary>
        Color Color { get; }
    }
}
