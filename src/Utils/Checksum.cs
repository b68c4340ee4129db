using System;
using System.IO;
using System.Security.Cryptography;

namespace ZenneVio.KidCool.Utils
{
    public static class Checksum
    {
        /// <summary>
        /// The MD5 digest of the file's bytes, in lower-case hex; the update server gives the same.
        /// </summary>
        public static string GetChecksum(string path)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = File.OpenRead(path))
            {
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLowerInvariant();
            }
        }
    }
}
