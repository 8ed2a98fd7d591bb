// Stand-in for the drawing extensions of the WriteableBitmapEx library (not served by a package
// registry): Clear, DrawLineAa and DrawLineDotted, drawn into the Pbgra32 back buffer of the bitmap.
namespace System.Windows.Media.Imaging
{
    public static class WriteableBitmapExtensions
    {
        public static BitmapContext GetBitmapContext(this WriteableBitmap bmp, ReadWriteMode mode)
        {
            return new BitmapContext(bmp, mode);
        }

        public static unsafe void Clear(this WriteableBitmap bmp, Color color)
        {
            using (bmp.GetBitmapContext(ReadWriteMode.ReadWrite))
            {
                uint pixel = Premultiply(color, 1);
                byte* buffer = (byte*)bmp.BackBuffer;
                int stride = bmp.BackBufferStride, width = bmp.PixelWidth, height = bmp.PixelHeight;
                for (int y = 0; y < height; y++)
                {
                    uint* row = (uint*)(buffer + y * stride);
                    for (int x = 0; x < width; x++)
                        row[x] = pixel;
                }
            }
        }

        /// <summary>
        /// Draws an antialiased line with round ends: each pixel near the line gets the color with
        /// a coverage taken from its distance to the segment.
        /// </summary>
        public static unsafe void DrawLineAa(this WriteableBitmap bmp, int x1, int y1, int x2, int y2, Color color, int strokeThickness)
        {
            using (bmp.GetBitmapContext(ReadWriteMode.ReadWrite))
            {
                byte* buffer = (byte*)bmp.BackBuffer;
                int stride = bmp.BackBufferStride, width = bmp.PixelWidth, height = bmp.PixelHeight;
                // Walk the major axis u and cover a band across the minor axis v.
                bool steep = Math.Abs((double)y2 - y1) > Math.Abs((double)x2 - x1);
                double u1 = steep ? y1 : x1, v1 = steep ? x1 : y1, u2 = steep ? y2 : x2, v2 = steep ? x2 : y2;
                int uMax = (steep ? height : width) - 1, vMax = (steep ? width : height) - 1;
                double du = u2 - u1, dv = v2 - v1, length2 = du * du + dv * dv;
                double slope = du == 0 ? 0 : dv / du;
                double r = strokeThickness / 2.0;
                int band = (int)Math.Ceiling(2 * r) + 1;
                int uFrom = (int)Math.Max(0, Math.Floor(Math.Min(u1, u2) - r - 1));
                int uTo = (int)Math.Min(uMax, Math.Ceiling(Math.Max(u1, u2) + r + 1));
                for (int u = uFrom; u <= uTo; u++)
                {
                    double vc = Math.Max(-band - 1, Math.Min(vMax + band + 1, v1 + (u - u1) * slope));
                    int vFrom = Math.Max(0, (int)Math.Floor(vc) - band), vTo = Math.Min(vMax, (int)Math.Ceiling(vc) + band);
                    for (int v = vFrom; v <= vTo; v++)
                    {
                        double t = length2 == 0 ? 0 : Math.Max(0, Math.Min(1, ((u - u1) * du + (v - v1) * dv) / length2));
                        double eu = u - (u1 + t * du), ev = v - (v1 + t * dv);
                        double coverage = r + 0.5 - Math.Sqrt(eu * eu + ev * ev);
                        if (coverage > 0)
                            Blend((uint*)(buffer + (steep ? u : v) * stride) + (steep ? v : u), color, Math.Min(1, coverage));
                    }
                }
            }
        }

        /// <summary>
        /// Draws a line of dots dotLength pixels long with dotSpace pixels between them.
        /// </summary>
        public static unsafe void DrawLineDotted(this WriteableBitmap bmp, int x1, int y1, int x2, int y2, int dotSpace, int dotLength, Color color)
        {
            using (bmp.GetBitmapContext(ReadWriteMode.ReadWrite))
            {
                byte* buffer = (byte*)bmp.BackBuffer;
                int stride = bmp.BackBufferStride, width = bmp.PixelWidth, height = bmp.PixelHeight;
                double dx = (double)x2 - x1, dy = (double)y2 - y1;
                int steps = (int)Math.Max(Math.Abs(dx), Math.Abs(dy));
                int period = Math.Max(1, dotLength + dotSpace);
                for (int i = 0; i <= steps; i++)
                {
                    if (i % period >= dotLength)
                        continue;
                    double f = steps == 0 ? 0 : (double)i / steps;
                    int x = (int)Math.Round(x1 + f * dx), y = (int)Math.Round(y1 + f * dy);
                    if (x >= 0 && x < width && y >= 0 && y < height)
                        Blend((uint*)(buffer + y * stride) + x, color, 1);
                }
            }
        }

        /// <summary>
        /// Lays the color, with its alpha scaled by coverage, over a premultiplied pixel.
        /// </summary>
        private static unsafe void Blend(uint* pixel, Color color, double coverage)
        {
            double a = color.A / 255.0 * coverage, keep = 1 - a;
            uint d = *pixel, s = Premultiply(color, coverage);
            uint result = 0;
            for (int shift = 0; shift < 32; shift += 8)
                result |= (uint)Math.Min(255, ((s >> shift) & 0xFF) + ((d >> shift) & 0xFF) * keep + 0.5) << shift;
            *pixel = result;
        }

        private static uint Premultiply(Color color, double coverage)
        {
            double a = color.A / 255.0 * coverage;
            return (uint)(a * 255 + 0.5) << 24 | (uint)(color.R * a + 0.5) << 16 | (uint)(color.G * a + 0.5) << 8 | (uint)(color.B * a + 0.5);
        }
    }
}
