/*
 * Defines a two-way cursor over a time-ordered data series, which the series hands out from
 * GetIterator already positioned at its first item. Callers step with MovePrevious and MoveNext.
 * Each returns false and leaves the position unchanged at an end. Callers can also jump with
 * FindLastLessOrEqual and FindFirstEqualOrGreater, which search by time and so rely on the series'
 * strictly increasing times. For example, with samples at times 1, 2 and 4, searching for 3 lands
 * on 2 with the first and on 4 with the second. Clone copies the current position so a second scan
 * can start from the same spot, and IEquatable lets two cursors be compared.
 */
namespace MideRen {
    using System;
    /// <summary>
    /// A data series iterator interface. Iterates over an <see cref="IZenneTraOscDataSeries" />
    /// </summary>
    public interface IZenneTraOscDataSeriesIterator : IEquatable<IZenneTraOscDataSeriesIterator> {
        /// <summary>
        /// The current data sample, pointed at by the iterator.
        /// </summary>
        ZenneTraOscDataSample Value {
            // Returns the sample at the current position by value. ValueRef instead returns a
            // reference, so assigning through it changes the referenced sample rather than a copy.
            get;
        }
        /// <summary>
        /// The current data sample, pointed at by the iterator.
        /// </summary>
        ref ZenneTraOscDataSample ValueRef { get; }
        /// <summary>
        /// The data series that this iterator is trying over.
        /// </summary>
        IZenneTraOscDataSeries DataSeries { get; }
        /// <summary>
        /// Moves the pointer at the previous sample in the data series
        /// </summary>
        /// <returns><see langword="true" /> if the iterator could be moved forwards, <see langword="false" /> if the iterator remains unchanged<./returns>
        bool MovePrevious();
        /// <summary>
        /// Moves the pointer to the next sample in the data series
        /// </summary>
        /// <returns><see langword="true" /> if the iterator could bne moved forwards, <see langword="false" /> if the iterator remains unchanged.</returns>
        bool MoveNext();
        /// <summary>
        /// Moves the iterator foramds or backwards to points at the data item with an equal or lesser time to <paramref name="time"/>.
        /// </summary>
        /// <param name="time">The time to search for.</param>
        /// <returns><see langword="true"/> if the iterator moved to a new location, or <see langword="false"/> if it remained unchanged.</returns>
        bool FindLastLessOrEqual(double time);
        /// <summary>
        /// Moves the iterator foramds or backwards to points at the data item with an equal or greater to <paramref name="time"/>.
        /// </summary>
        /// <param name="time">The time to search for.</param>
        /// <returns><see langword="true"/> if the iterator moved to a new location, or <see langword="false"/> if it remained unchanged.</returns>
        bool FindFirstEqualOrGreater(double time);
        /// <summary>
        /// Clones this iterator. Copying the current state of the iterator to the new iterator.
        /// </summary>
        /// <returns>A new iterator an identical copy of this iterator.</returns>
        IZenneTraOscDataSeriesIterator Clone();
    }
}
