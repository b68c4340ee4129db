/*
 * Streams a web response into a file in chunks of up to 8192 bytes, raising DataReceived after
 * each write. Start runs StartSingle on a background thread and turns its end into an event:
 * Finished on success, or a log line and ExceptionHandle on any exception. StartSingle itself runs
 * on the caller's thread and lets exceptions escape. Stop only sets a flag that the read loop
 * checks, so events from Start arrive on the download thread.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace ZenneVio.KidCool.Utils.HttpDownload
{
    public class DownFileInfo
    {
        /// <summary>
        /// Copied from the response's ContentLength, which is -1 when the server sends no length.
        /// </summary>
        public int TotalSize;
    }

    public class DownLoadEventArgs : EventArgs
    {
        /// <summary>
        /// The size of the chunk just received.
        /// </summary>
        public int ReadCount;
        public DownFileInfo DownFileInfo;
    }

    /// <summary>
    /// Downloads a URL into a file, in the background (Start) or before returning (StartSingle).
    /// </summary>
    public class DownloadFile
    {
        private readonly string m_url;
        private readonly string m_path;
        private readonly IWebProxy m_proxy;
        /// <summary>
        /// Volatile because Stop writes it from another thread while the download loop reads it.
        /// </summary>
        private volatile bool m_stop;

        /// <summary>
        /// Whether an existing file may be overwritten; when not, downloading over it fails.
        /// </summary>
        public bool OverrideFile;
        public event EventHandler Finished;
        public event EventHandler<DownLoadEventArgs> DataReceived;
        public event EventHandler ExceptionHandle;

        /// <param name="proxy">the proxy to download through; null for the default</param>
        public DownloadFile(string url, string path, IWebProxy proxy)
        {
            m_url = url;
            m_path = path;
            m_proxy = proxy;
        }

        public void Start()
        {
            Thread thread = new Thread(delegate()
            {
                try
                {
                    StartSingle();
                    // After Stop the loop ends early, and Finished is not raised although the file
                    // exists.
                    if (!m_stop && Finished != null)
                    {
                        Finished(this, EventArgs.Empty);
                    }
                }
                catch (Exception ex)
                {
                    Trace.Error("Download failed: " + m_url, ex);
                    if (ExceptionHandle != null)
                    {
                        ExceptionHandle(this, EventArgs.Empty);
                    }
                }
            });
            // A background thread does not keep the process alive when the program exits.
            thread.IsBackground = true;
            thread.Start();
        }

        public void StartSingle()
        {
            WebRequest request = WebRequest.Create(m_url);
            if (m_proxy != null)
            {
                request.Proxy = m_proxy;
            }
            // The response is obtained before the file is opened, so a failed request creates no
            // file. OverrideFile picks FileMode.Create, which truncates, or CreateNew, which
            // throws if the file exists.
            using (WebResponse response = request.GetResponse())
            using (Stream input = response.GetResponseStream())
            using (FileStream output = new FileStream(m_path, OverrideFile ? FileMode.Create : FileMode.CreateNew))
            {
                DownFileInfo info = new DownFileInfo();
                info.TotalSize = (int)response.ContentLength;
                byte[] buffer = new byte[8192];
                int read;
                // m_stop is tested before each Read, so after Stop no further chunk is read or
                // written.
                while (!m_stop && (read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    output.Write(buffer, 0, read);
                    if (DataReceived != null)
                    {
                        DownLoadEventArgs args = new DownLoadEventArgs();
                        args.ReadCount = read;
                        // The same DownFileInfo goes with every chunk; a receiver adds up
                        // ReadCount values to follow progress against TotalSize.
                        args.DownFileInfo = info;
                        DataReceived(this, args);
                    }
                }
            }
        }

        public void Stop()
        {
            m_stop = true;
        }
    }
}
