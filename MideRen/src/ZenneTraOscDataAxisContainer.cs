/*
 * Turns the panel's current height into a label count for the value axis and raises a change
 * notification when that count changes. Each SizeChanged event divides the actual height by the
 * measured height of one formatted sample label and snaps the result to 3, 5 or the maximum of 11.
 * It stores the result through TickCount, whose setter notifies listeners only when the value
 * really changes.
 */
using System.Windows.Controls;
using System.ComponentModel;
using System.Runtime.CompilerServices;

#pragma warning disable IDE1006
#pragma warning disable CA1707 // Identifiers should not contain underscores

namespace MideRen
{
    /// <summary>
    /// This class represents a panel that can display a
    /// variable number of data axis tick labels.
    /// </summary>
    internal class ZenneTraOscDataAxisContainer : StackPanel, IZenneTraOscDataAxisContainer, INotifyPropertyChanged
    {
        /// <summary>
        /// Upper bound for TickCount and also its starting value before the first size change.
        /// </summary>
        private const int _MAX_TICK_LABELS = 11;

        private int _tickCount = _MAX_TICK_LABELS;

        /// <summary>
        /// Initializes a new instance of the <see cref="ZenneTraOscDataAxisContainer"/> class.
        /// </summary>
        public ZenneTraOscDataAxisContainer()
        {
            // Every layout size change recomputes the label count; nothing runs before the first
            // one, so TickCount starts at 11.
            SizeChanged += ZenneTraOscDataAxisContainerSizeChanged;
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the number of tick labels to display.
        /// </summary>
        /// <value>
        /// The number of tick labels to display.
        /// </value>
        public int TickCount
        {
            get => _tickCount;

            private set
            {
                // Skipping equal values keeps listeners from being notified on every resize that
                // leaves the count unchanged.
                if (_tickCount != value)
                {
                    _tickCount = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Notifies the property changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Handles the SizeChanged event of the ZenneTraOscDataAxisContainer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.SizeChangedEventArgs"/> instance containing the event data.</param>
        private void ZenneTraOscDataAxisContainerSizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // Number of label rows that fit: the actual height divided by the height a TextBlock
            // measures for the number 9 formatted with the resource format string.
            double tickCountDouble = ActualHeight /
                                     new TextBlock().MeasureString(9f.ToString(Properties.Resources.DataAxis_DataAxis_F1)).Height;
            // A negative or out-of-range quotient becomes int.MaxValue, which the cap below turns
            // into 11.
            int tickCount = tickCountDouble < 0d || tickCountDouble > int.MaxValue
                                ? int.MaxValue
                                : (int)tickCountDouble;

            // Only three results exist: more than 11 rows give 11, 6 to 11 rows give 5, and 5 rows
            // or fewer give 3; for example a height of 100 over a label height of 16 gives 6.25,
            // truncated to 6, so 5 labels.
            if (tickCount > _MAX_TICK_LABELS)
            {
                tickCount = _MAX_TICK_LABELS;
            }
            else if (tickCount > 5)
            {
                tickCount = 5;
            }
            else
            {
                tickCount = 3;
            }

            TickCount = tickCount;
        }
    }
}
