namespace MideRen {
    using System.ComponentModel;
    /// <summary>
    /// An oscilloscope data series representing x, y values, x is sequential and strictly increasing.
    /// The series is able to create mulitple iterators which can be moved forwards and backwards along the data series.
    /// </summary>
    public interface IZenneTraOscDataSeries : INotifyPropertyChanged {
        /// <summary>
        /// The length of this data series.
        /// </summary>
        int Length { get; }
        /// <summary>
        /// The latest time sample in the data series.
        /// </summary>
        double LastTimeSample { get; }
        /// <summary>
        /// Adds data onto the end of the series.
        /// </summary>
        /// <param name="time">The time value to add at the end of the series.</param>
        /// <param name="value">The data coresponding to the time sample.</param>
        void AddData(double time, double value);
        /// <summary>
        /// Gets a data series iterator.
        /// </summary>
        /// <returns>A new iterator. Initially pointing at the first data item in the series.</returns>
        IZenneTraOscDataSeriesIterator GetIterator();
    }
}
