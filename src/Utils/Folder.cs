using System;
using System.IO;

namespace ZenneVio.KidCool.Utils
{
    public static class Folder
    {
        /// <summary>
        /// The user's data folder of this program, created when missing.
        /// </summary>
        internal static string GetUserDataFolder()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "KidCool");
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// The folder that downloaded updates are kept in, created when missing.
        /// </summary>
        public static string GetUpdateFolder()
        {
            string path = Path.Combine(GetUserDataFolder(), "Update");
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Copies the file into the user's data folder unless a copy is already there, so the user's
        /// own settings are kept, and returns the copy's path.
        /// </summary>
        public static string CopyUserDataToAppFolder(string filePath)
        {
            string copyPath = Path.Combine(GetUserDataFolder(), Path.GetFileName(filePath));
            if (!File.Exists(copyPath))
            {
                File.Copy(filePath, copyPath);
            }
            return copyPath;
        }
    }
}
