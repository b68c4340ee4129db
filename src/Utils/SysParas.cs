using System;
using System.Diagnostics;
using System.IO;

namespace ZenneVio.KidCool.Utils
{
    public static class SysParas
    {
        /// <summary>
        /// The name of the operating system, set by GetSystemInfo.
        /// </summary>
        public static string OSInfo = string.Empty;

        private static FileStream s_runningLock;

        /// <summary>
        /// True when another copy of this program is already running for this user: that copy holds
        /// the lock on MiddleWare.lock in the user's data folder, which this copy takes otherwise.
        /// </summary>
        public static bool CheckMiddlewareStart()
        {
            s_runningLock = new FileStream(Path.Combine(Folder.GetUserDataFolder(), "MiddleWare.lock"),
                FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            try
            {
                s_runningLock.Lock(0, 1);
                return false;
            }
            catch (IOException)
            {
                return true;
            }
        }

        /// <summary>
        /// True when the photo program already runs.
        /// </summary>
        public static bool CheckPhotoSoftwareStart()
        {
            return Process.GetProcessesByName("ZenneVio Photo Software").Length > 0;
        }

        public static void GetSystemInfo()
        {
            OSInfo = Environment.OSVersion.VersionString;
        }
    }
}
