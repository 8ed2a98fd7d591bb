/*
 * Moves bytes in and out of compressed form: GetFile pulls one named entry out of a zip archive on
 * disk, while Zip and Unzip convert whole byte arrays to and from GZip format in memory. Zip and
 * Unzip both pump their data through the private CopyTo loop, and no state is kept between calls.
 */
using System.IO;
using System.Linq;
using System.IO.Compression;
using System.Windows;

namespace TelleVel.Common
{
    public static class DataCompressing
    {
        public static byte[] GetFile(string archivePath, string fileName)
        {
            byte[] projectFile;
            ZipArchiveEntry projectEntry = null;
            using (ZipArchive archive = ZipFile.OpenRead(archivePath))
            {
                projectEntry = archive.GetEntry(fileName);
                // The entry is staged as fileName plus ".tmp" beside the archive, read back and
                // deleted; ExtractToFile without overwrite throws IOException if that file already
                // exists.
                projectEntry.ExtractToFile(Path.Combine(Path.GetDirectoryName(archivePath), fileName + ".tmp"));
            }
            projectFile = File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(archivePath), fileName + ".tmp"));
            File.Delete(Path.Combine(Path.GetDirectoryName(archivePath), fileName + ".tmp"));
            return projectFile;
        }

        public static byte[] Zip(byte[] input)
        {
            using (var src = new MemoryStream(input))
            {
                using (var dest = new MemoryStream())
                {
                    using (var stream = new GZipStream(dest, CompressionMode.Compress))
                    {
                        CopyTo(src, stream);
                    }
                    // ToArray runs only after the GZipStream is disposed, because disposal writes
                    // the final compressed block and GZip footer into dest.
                    return dest.ToArray();
                }
            }
        }

        public static byte[] Unzip(byte[] bytes)
        {
            using (var source = new MemoryStream(bytes))
            {
                using (var destination = new MemoryStream())
                {
                    using (var stream = new GZipStream(source, CompressionMode.Decompress))
                    {
                        CopyTo(stream, destination);
                    }
                    return destination.ToArray();
                }
            }
        }

        private static void CopyTo(Stream sourceStream, Stream destStream)
        {
            var buffer = new byte[4096];
            int read;
            // Read returns 0 only at end of stream, and only the count read is written; for
            // example, 10000 bytes copy as 4096, 4096 and 1808.
            while ((read = sourceStream.Read(buffer, 0, buffer.Length)) != 0)
                destStream.Write(buffer, 0, read);
        }
    }
}
