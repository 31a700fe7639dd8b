/*
 * Checks and unpacks a firmware archive. It takes the first .hex entry and the first .md5 entry.
 * It hashes the .hex bytes with MD5 and compares the hex string of that hash with the .md5 text.
 * Only on a match does it write the bytes into the temp folder and return their path.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;

namespace BootLoader.HexFile
{
    internal class HexFileManager
    {
        /// <summary>
        /// Unpacks the .hex of a .zhm archive into the temp folder when it matches the archive's .md5 digest,
        /// and returns its path; null when the archive can't be read, holds no .hex or the digest differs.
        /// </summary>
        public string HashZipManager(string fileName, string safeFileName)
        {
            try
            {
                using (ZipArchive archive = ZipFile.OpenRead(fileName))
                {
                    // Entries match by name ending, ignoring case; when several match, the first
                    // in entry order wins.
                    ZipArchiveEntry hexEntry = archive.Entries.FirstOrDefault(e => e.Name.EndsWith(".hex", StringComparison.OrdinalIgnoreCase));
                    ZipArchiveEntry md5Entry = archive.Entries.FirstOrDefault(e => e.Name.EndsWith(".md5", StringComparison.OrdinalIgnoreCase));
                    if (hexEntry == null || md5Entry == null)
                        return null;

                    byte[] hex;
                    using (MemoryStream memory = new MemoryStream())
                    {
                        using (Stream stream = hexEntry.Open())
                            stream.CopyTo(memory);
                        hex = memory.ToArray();
                    }
                    string digest;
                    using (StreamReader reader = new StreamReader(md5Entry.Open()))
                        digest = reader.ReadToEnd().Trim();
                    using (MD5 md5 = MD5.Create())
                        if (!string.Equals(BitConverter.ToString(md5.ComputeHash(hex)).Replace("-", ""), digest, StringComparison.OrdinalIgnoreCase))
                            return null;

                    // For example, firmware.zhm becomes firmware.hex in the temp folder;
                    // WriteAllBytes replaces any existing file of that name.
                    string path = Path.Combine(Path.GetTempPath(), Path.ChangeExtension(safeFileName, ".hex"));
                    File.WriteAllBytes(path, hex);
                    return path;
                }
            }
            catch (IOException)
            {
                // Failures to read the archive or to write the file give null; exceptions of other
                // types still propagate to the caller.
                return null;
            }
            catch (InvalidDataException)
            {
                // ZipFile throws this for a file that is not a valid zip.
                return null;
            }
        }
    }
}
