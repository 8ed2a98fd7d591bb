using System;

namespace lanbenia.pnds.viewmodel.messages
{
    /// <summary>What happened to a window.</summary>
    public enum WindowStateInformation
    {
        Closed
    }

    /// <summary>Tells that a window of the given view-model type changed its state.</summary>
    public class WindowStateMessage
    {
        public WindowStateInformation State { get; set; }

        public Type WindowType { get; set; }
    }
}
