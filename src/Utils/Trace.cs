/*
 * Each call opens the log, appends one line and closes it, inside a shared lock, so lines written
 * by several threads of this process do not mix. The exception overload appends the exception's
 * ToString, which includes its type, message and stack trace.
 */
using System;
using System.IO;

namespace ZenneVio.KidCool.Utils
{
    /// <summary>
    /// Writes timestamped lines to MiddleWare.log in the user's data folder.
    /// </summary>
    public static class Trace
    {
        private static readonly object s_lock = new object();

        public static void Information(string message)
        {
            Write("INFO", message);
        }

        public static void Error(string message)
        {
            Write("ERROR", message);
        }

        public static void Error(string message, Exception ex)
        {
            Write("ERROR", message + ": " + ex);
        }

        private static void Write(string level, string message)
        {
            lock (s_lock)
            {
                File.AppendAllText(Path.Combine(Folder.GetUserDataFolder(), "MiddleWare.log"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + level + " " + message + Environment.NewLine);
            }
        }
    }
}
