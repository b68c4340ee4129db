using System;
using System.Configuration;
using System.Net;

namespace ZenneVio.KidCool.Utils.SoftHardwareUpdate
{
    public enum UpdateType
    {
        Firmware,
        Software
    }

    /// <summary>
    /// The result of an update run; 0, the default, is a run that set none.
    /// </summary>
    public enum UpdateCode
    {
        Success = 1,
        Error
    }

    public class SoftHardwareUpdate
    {
        /// <summary>
        /// Asks the update server (the setting UpdateServer) for the newest package of the type above
        /// version. Returns &lt;Update NewVersion="…" URL="…" Checksum="…"/&gt;, or "Not Available"
        /// when there is none; isNetAccessible tells whether the server answered.
        /// </summary>
        public string GetLatestVersionInfo(string version, UpdateType type, ref bool isNetAccessible)
        {
            string url = ConfigurationManager.AppSettings["UpdateServer"] + "?type=" + type
                + "&version=" + Uri.EscapeDataString(version);
            try
            {
                using (WebClient client = new WebClient())
                {
                    string result = client.DownloadString(url);
                    isNetAccessible = true;
                    return result;
                }
            }
            catch (WebException ex)
            {
                Trace.Error("No answer from the update server", ex);
                isNetAccessible = false;
                return string.Empty;
            }
        }
    }
}
