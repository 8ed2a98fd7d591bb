/*
 * Lets an axis read how many ticks to draw, and learn through property change notifications when
 * that number changes.
 */
namespace MideRen {
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Media.TextFormatting;
    using global::MideRen.Properties;
    internal interface IZenneTraOscDataAxisContainer : INotifyPropertyChanged {
        /// <summary>
        /// The number of ticks to show on the axis.
        /// </summary>
        int TickCount { get; }
    }
}
