/*
 * Tests the compression helper: a byte array zips smaller and unzips unchanged, and a named entry
 * is read out of a zip archive without leaving an extracted file in its folder.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using TelleVel.Common;
using Xunit;

namespace TelleVel.Tests
{
    public class DataCompressingTests
    {
        [Fact]
        public void ZippedBytesUnzipToTheOriginal()
        {
            // Five thousand repeated characters compress well, so the zipped form must be shorter
            // than the 5003 input bytes.
            byte[] data = Encoding.UTF8.GetBytes(new string('x', 5000) + "end");

            byte[] zipped = DataCompressing.Zip(data);

            Assert.True(zipped.Length < data.Length);
            Assert.Equal(data, DataCompressing.Unzip(zipped));
        }

        [Fact]
        public void AFileIsReadFromAnArchiveAndNoCopyIsLeftBeside()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string archivePath = Path.Combine(dir, "project.zip");
            // The inner writer is disposed before the archive, so the entry's content is flushed
            // before the archive is closed.
            using (ZipArchive archive = ZipFile.Open(archivePath, ZipArchiveMode.Create))
            using (var writer = new StreamWriter(archive.CreateEntry("project.nprj").Open()))
            {
                writer.Write("content");
            }

            byte[] bytes = DataCompressing.GetFile(archivePath, "project.nprj");

            Assert.Equal("content", Encoding.UTF8.GetString(bytes));
            Assert.Equal(new[] { archivePath }, Directory.GetFiles(dir));
            Directory.Delete(dir, true);
        }
    }
}
