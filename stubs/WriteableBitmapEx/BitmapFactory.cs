// Stand-in for the BitmapFactory and ReadWriteMode of the WriteableBitmapEx library (not served by
// a package registry): only the members MideRen calls.
namespace System.Windows.Media.Imaging
{
    /// <summary>
    /// Whether a bitmap context only reads the pixels or also changes them.
    /// </summary>
    public enum ReadWriteMode
    {
        ReadOnly,
        ReadWrite
    }

    /// <summary>
    /// Creates bitmaps in the pixel format the drawing extensions write (Pbgra32).
    /// </summary>
    public static class BitmapFactory
    {
        public static WriteableBitmap New(int pixelWidth, int pixelHeight)
        {
            // A bitmap has at least one pixel each way; a collapsed view asks for 0.
            return new WriteableBitmap(Math.Max(1, pixelWidth), Math.Max(1, pixelHeight), 96, 96, PixelFormats.Pbgra32, null);
        }
    }
}
