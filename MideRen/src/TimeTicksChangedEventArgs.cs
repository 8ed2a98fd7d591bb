using System;
using System.Collections.Generic;

namespace MideRen
{
    /// <summary>
    /// Arguments of <see cref="TimeTicksChangedEventHandler" />: the drawn time ticks, each as its
    /// x position in the view and its time.
    /// </summary>
    internal class TimeTicksChangedEventArgs : EventArgs
    {
        public List<(double, double)> TimeTicks { get; set; }
    }
}
