/*
 * A rectangle in world coordinates (time on X, value on Y) that tells whether a segment between two
 * samples passes through it, so that segments wholly outside the drawn area are skipped.
 */
using System;
using System.Windows;

namespace MideRen
{
    internal struct RectC
    {
        public RectC(double x, double y, double width, double height)
        {
            if (width < 0) throw new ArgumentException(Properties.Resources.RectC_RectC_RectC_Width_is_set_to_a_negative_value, nameof(width));
            if (height < 0) throw new ArgumentException(Properties.Resources.RectC_RectC_RectC_Height_is_set_to_a_negative_value, nameof(height));
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; }
        public double Y { get; }
        public double Width { get; }
        public double Height { get; }
        public double Left => X;
        public double Right => X + Width;
        public double Top => Y;
        public double Bottom => Y + Height;

        /// <summary>
        /// Cohen-Sutherland test: true when some part of the segment from p1 to p2 lies in the rectangle.
        /// </summary>
        public bool LineClipping(Point p1, Point p2)
        {
            int c1 = OutCode(p1), c2 = OutCode(p2);
            while (true)
            {
                if ((c1 | c2) == 0) return true;
                if ((c1 & c2) != 0) return false;
                // Move the outside end onto the edge it lies beyond, then test again.
                int c = c1 != 0 ? c1 : c2;
                Point a = c == c1 ? p1 : p2, b = c == c1 ? p2 : p1;
                Point p;
                if ((c & 8) != 0) p = new Point(a.X + (b.X - a.X) * (Bottom - a.Y) / (b.Y - a.Y), Bottom);
                else if ((c & 4) != 0) p = new Point(a.X + (b.X - a.X) * (Top - a.Y) / (b.Y - a.Y), Top);
                else if ((c & 2) != 0) p = new Point(Right, a.Y + (b.Y - a.Y) * (Right - a.X) / (b.X - a.X));
                else p = new Point(Left, a.Y + (b.Y - a.Y) * (Left - a.X) / (b.X - a.X));
                if (c == c1) { p1 = p; c1 = OutCode(p1); }
                else { p2 = p; c2 = OutCode(p2); }
            }
        }

        private int OutCode(Point p)
        {
            int code = 0;
            if (p.X < Left) code |= 1;
            else if (p.X > Right) code |= 2;
            if (p.Y < Top) code |= 4;
            else if (p.Y > Bottom) code |= 8;
            return code;
        }
    }
}
