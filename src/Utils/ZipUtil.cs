/*
 * Extracts a zip archive into a folder; ExtractToDirectory throws if an extracted file already
 * exists there.
 */
using System.IO.Compression;

namespace ZenneVio.KidCool.Utils
{
    public class ZipUtil
    {
        public void DecompressFile(string zipPath, string folderPath)
        {
            ZipFile.ExtractToDirectory(zipPath, folderPath);
        }
    }
}
