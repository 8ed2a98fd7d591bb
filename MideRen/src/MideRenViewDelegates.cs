namespace MideRen {
    using System.Windows;
    /// <summary>
    /// The delegate method for new mouse movements in the view.
    /// </summary>
    /// <param name="sender">The caller of the event.</param>
    /// <param name="e">Arguments and state for the event.</param>
    internal delegate void MouseMovedEventHandler(object sender, MouseMovedEventArgs e);
    /// <summary>
    /// Constants applicable to all axis implementations
    /// </summary>
    internal static class ZennetraOscDataAxisContainerConstants {
        /// <summary>
        /// The recommended maximum number of tick labels to show on a <see cref="DataAxis" />
        /// </summary>
        public const int _MAX_TICK_LABELS = 11;
    }
    /// <summary>
    /// The delegate method for changes of the time ticks in the view.
    /// </summary>
    internal delegate void TimeTicksChangedEventHandler(object sender, TimeTicksChangedEventArgs e);
    /// <summary>
    /// The delegate method for changes of the world viewport in the view.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    internal delegate void ViewPortChangedEventHandler(object sender);
}
