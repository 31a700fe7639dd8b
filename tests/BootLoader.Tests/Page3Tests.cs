/*
 * Tests unpacking a .zhm archive built on the fly, refusing a changed file or a file that is not a
 * zip, and page 3 needing a file unless only the checksum is wanted.
 */
using BootLoader.HexFile;
using BootLoader.ViewModel;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

namespace BootLoader.Tests
{
    public class Page3Tests
    {
        /// <summary>
        /// Two Intel HEX records; the .md5 entry that Zhm writes is a fixed digest the tests expect
        /// to match these exact bytes.
        /// </summary>
        private readonly byte[] hex = Encoding.ASCII.GetBytes(":0400000001020304F2\r\n:00000001FF\r\n");

        private string Zhm(byte[] hexBytes)
        {
            // GetTempFileName creates an empty file; opening it in Update mode lets ZipFile write
            // a new archive into it.
            string path = Path.GetTempFileName();
            using (ZipArchive archive = ZipFile.Open(path, ZipArchiveMode.Update))
            {
                using (Stream stream = archive.CreateEntry("fw.hex").Open())
                    stream.Write(hexBytes, 0, hexBytes.Length);
                using (StreamWriter writer = new StreamWriter(archive.CreateEntry("fw.md5").Open()))
                    writer.Write("e0c1dfedcbb21f0acdaf92a70ea528cf");
            }
            return path;
        }

        [Fact]
        public void AZhmArchiveUnpacksToItsHex()
        {
            string path = new HexFileManager().HashZipManager(Zhm(hex), "firmware.zhm");
            Assert.Equal(Path.Combine(Path.GetTempPath(), "firmware.hex"), path);
            Assert.Equal(hex, File.ReadAllBytes(path));
        }

        [Fact]
        public void ATamperedOrUnreadableArchiveGivesNull()
        {
            // Changing one character changes the MD5 of the hex, so the fixed digest no longer
            // matches and the result is null.
            hex[3] = (byte)'5';
            Assert.Null(new HexFileManager().HashZipManager(Zhm(hex), "firmware.zhm"));
            string notAZip = Path.GetTempFileName();
            // Plain bytes with no zip structure take the InvalidDataException path.
            File.WriteAllBytes(notAZip, hex);
            Assert.Null(new HexFileManager().HashZipManager(notAZip, "firmware.zhm"));
        }

        [Fact]
        public void Page3NeedsAFileUnlessChecksumOnly()
        {
            // The page is built with its predecessors, the same chain the wizard builds.
            step3ViewModel page3 = new step3ViewModel(new step2ViewModel(new step1ViewModel(new BootLoaderViewModel())));
            Assert.False(page3.IsValid());
            page3.CalcChecksumOnly = true;
            Assert.True(page3.IsValid());
        }
    }
}
