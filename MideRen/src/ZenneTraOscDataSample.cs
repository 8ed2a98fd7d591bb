/*
 * Holds one immutable sample, a time paired with a value, and turns it into a WPF Point with time
 * as X and value as Y for plotting.
 */
using System.Windows;

namespace MideRen
{
    /// <summary>
    /// Represents a created live data sample with time and value.
    /// </summary>
    public readonly struct ZenneTraOscDataSample
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ZenneTraOscDataSample"/> class.
        /// </summary>
        /// <param name="time">The time.</param>
        /// <param name="value">The value.</param>
        public ZenneTraOscDataSample(double time, double value)
        {
            // Both properties are set only here, and the readonly struct cannot change them
            // afterwards, so every copy of a sample keeps the same time and value.
            Time = time;
            Value = value;
        }

        /// <summary>
        /// Gets the sampling time.
        /// </summary>
        /// <value>
        /// The sampling time.
        /// </value>
        public double Time { get; }

        /// <summary>
        /// Gets the sampled value.
        /// </summary>
        /// <value>
        /// The sampled value.
        /// </value>
        public double Value { get; }

        /// <summary>
        /// Converts this sample to a point representation
        /// by converting the time to the X coordinate and
        /// the value to the Y coordinate.
        /// </summary>
        /// <returns>Sample as a point</returns>
        public Point ToPoint() => new Point(Time, Value);
    }
}
