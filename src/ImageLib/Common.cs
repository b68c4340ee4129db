using System.Collections.Generic;
using System.IO;

namespace ZenneVio.KidCool.ImageLib
{
    public static class Common
    {
        /// <summary>
        /// The root of the first connected camera, ending with the directory separator; "" when none.
        /// </summary>
        public static string DevicePath = string.Empty;

        /// <summary>
        /// The firmware version that the update server last offered.
        /// </summary>
        public static string NewFWVer = string.Empty;

        /// <summary>
        /// The connected camera drives, each its root ending with the directory separator. A camera's
        /// drive is known by its DCIM folder. Sets DevicePath to the first one.
        /// </summary>
        public static List<string> GetImportDrives()
        {
            List<string> drives = new List<string>();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                string root = drive.Name.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                if (drive.IsReady && Directory.Exists(Path.Combine(root, "DCIM")))
                {
                    drives.Add(root);
                }
            }
            DevicePath = drives.Count > 0 ? drives[0] : string.Empty;
            return drives;
        }

        /// <summary>
        /// The firmware version in SQFWVER.txt of the camera at DevicePath ("SQFWVER.1.01" gives "1.01");
        /// "" without a camera or file.
        /// </summary>
        public static string GetFWVersionInfo()
        {
            string path = Path.Combine(DevicePath, "SQFWVER.txt");
            if (DevicePath == string.Empty || !File.Exists(path))
            {
                return string.Empty;
            }
            return File.ReadAllText(path).Trim().Replace("SQFWVER.", string.Empty);
        }
    }
}
