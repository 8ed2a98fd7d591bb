/*
 * Immutable start and end time pair; Offset shifts it and Zoom scales it, each returning a new
 * value that the constructor checks again.
 */
using System;

namespace MideRen
{
    public struct ZenneTraViewPort
    {
        public ZenneTraViewPort(double startTime, double endTime)
        {
            // Two zero ends are allowed, so the default value passes; any other pair needs start
            // strictly before end.
            if ((startTime != 0 || endTime != 0) && startTime >= endTime) throw new ArgumentException(Properties.Resources.ZenneTraViewPort_ZenneTraViewPort_Start_time_must_be_before_the_end_time);
            StartTime = startTime;
            EndTime = endTime;
        }

        public double StartTime { get; }
        public double EndTime { get; }
        public double Width { get { return EndTime - StartTime; } }

        public ZenneTraViewPort Offset(double x)
        {
            return new ZenneTraViewPort(StartTime + x, EndTime + x);
        }

        public ZenneTraViewPort Zoom(double origin, double factor)
        {
            if (factor <= 0) throw new ArgumentException(Properties.Resources.ZenneTraViewPort_Zoom_Zoom_factor_must_be_positive_value, nameof(factor));
            // Each end is scaled about origin, so origin stays fixed: start 10, end 20, origin 10,
            // factor 2 gives 10 to 30.
            var s = (StartTime - origin) * factor + origin;
            var e = (EndTime - origin) * factor + origin;
            return new ZenneTraViewPort(s, e);
        }
    }
}
