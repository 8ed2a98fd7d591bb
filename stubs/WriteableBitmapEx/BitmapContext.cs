// Stand-in for the BitmapContext of the WriteableBitmapEx library (not served by a package
// registry): locks the bitmap's back buffer while it is drawn and publishes the change on Dispose.
namespace System.Windows.Media.Imaging
{
    public struct BitmapContext : IDisposable
    {
        private readonly WriteableBitmap _bitmap;
        private readonly ReadWriteMode _mode;

        public BitmapContext(WriteableBitmap bitmap, ReadWriteMode mode)
        {
            // WriteableBitmap counts its locks, so contexts may nest.
            _bitmap = bitmap;
            _mode = mode;
            _bitmap.Lock();
        }

        public void Dispose()
        {
            if (_mode == ReadWriteMode.ReadWrite)
            {
                _bitmap.AddDirtyRect(new Int32Rect(0, 0, _bitmap.PixelWidth, _bitmap.PixelHeight));
            }
            _bitmap.Unlock();
        }
    }
}
