using System;

namespace MideRen
{
    /// <summary>
    /// Arguments of <see cref="MouseMovedEventHandler" />: the mouse moved over a view.
    /// </summary>
    internal class MouseMovedEventArgs : EventArgs
    {
    }
}
