// Stand-in for the compression library's NZip archive reader (Meltavex.Libraries.Compression.NZip),
// which unpacks the patient CD tool archive (CD.nzip). The archive is read as a zip file with the
// framework's System.IO.Compression; every entry is written below the target folder, replacing what
// is there.
using System.IO;
using System.IO.Compression;

namespace Meltavex.Libraries.Compression
{
    public class NZip
    {
        public void UnZipContents(string archiveFile, string targetDirectory)
        {
            using (ZipArchive archive = ZipFile.OpenRead(archiveFile))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    string target = Path.Combine(targetDirectory, entry.FullName);
                    if (entry.FullName.EndsWith("/"))
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }

                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    entry.ExtractToFile(target, true);
                }
            }
        }
    }
}
