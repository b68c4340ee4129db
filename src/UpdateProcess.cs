/*
 * A dialog that fetches either a software installer or a firmware archive, checks it against a
 * given checksum, and then acts on it. OnLoad picks the software path when a software URL is given
 * and the firmware path otherwise. If a file with a matching checksum is already in the update
 * folder, the download is skipped and the finish handler is called directly. Download callbacks
 * may arrive off the UI thread, so handlers route their UI work through Invoke. Callers read
 * UpdateCode and SetUpNow after the form closes.
 */
using System;
using System.Windows.Forms;
using ZenneVio.KidCool.Utils;
using ZenneVio.KidCool.ImageLib;
using ZenneVio.KidCool.Utils.HttpDownload;
using ZenneVio.KidCool.Utils.SoftHardwareUpdate;
using System.IO;
namespace ZenneVio.KidCool.MiddleWare
{
    public class UpdateProcess :Form 
    {
        private DownloadFile df_sw;
        private DownloadFile df_fw;
        private string sw_file_path;
        private string fw_file_path;
        /// <summary>
        /// Set only by FwDownloadDone. It keeps its default on the software path and when a
        /// download raises ExceptionHandle.
        /// </summary>
        private UpdateCode code;
        private string url_sw;
        private string url_fw;
        private string firmware_checksum;
        private string software_checksum;
        /// <summary>
        /// Set to true after the installer's checksum passes and Process.Start is attempted; it is
        /// set even if Start throws.
        /// </summary>
        private bool m_setupNow = false;
        private System.ComponentModel.IContainer components = null;
        private ProgressBar prog;
        private Label labInfo;

        public UpdateCode UpdateCode
        {
            get
            {
                return code;
            }
        }

        /// <summary>
        /// An empty softwareurl makes OnLoad take the firmware path; a non-empty one means
        /// firmwareurl is never used.
        /// </summary>
        public UpdateProcess(string firmwareurl,string softwareurl,string firmwareChecksum,string softwareChecksum)
        {
            url_fw = firmwareurl;
            url_sw = softwareurl;
            firmware_checksum = firmwareChecksum;
            software_checksum = softwareChecksum;
            InitializeComponent();
            GetResources();
        }

        public bool SetUpNow
        {
            get
            {
                return m_setupNow;
            }
        }

        /// <summary>
        /// Points Resources.Strings at ResourceCulture.CI so the titles and labels set later come
        /// from that culture.
        /// </summary>
        private void GetResources()
        {
            ResourceCulture rc = new ResourceCulture();
            Resources.Strings.Culture = rc.CI;
        }

        private void StartSoftwareUpdate()
        {
            if (!string.IsNullOrEmpty(url_sw))
            {
                Text = Resources.Strings.notifyIconMiddleText;
                labInfo.Text = Resources.Strings.DownloadingNewPhotowareDesktopApplication;
                // Keeps the text after the last '/' and swaps its last extension for ".exe". For
                // example, ".../setup_2.zip" becomes "setup_2.exe", and a name with no dot stays
                // unchanged.
                string file_name = url_sw.Substring(url_sw.LastIndexOf('/') + 1);
                int index = file_name.LastIndexOf('.');
                if (index != -1)
                {
                    file_name = file_name.Substring(0, index) + ".exe";
                }
                sw_file_path = Path.Combine(Folder.GetUpdateFolder(), file_name);

                // A cached installer is reused only when its checksum equals software_checksum.
                // SwFinished is then called directly on the UI thread with null arguments.
                if (File.Exists(sw_file_path) && software_checksum == Checksum.GetChecksum(sw_file_path))
                {
                    SwFinished(null, null);
                }
                else
                {
                    df_sw = new DownloadFile(url_sw, sw_file_path, null);
                    df_sw.OverrideFile = true;
                    df_sw.Finished += new EventHandler(SwFinished);
                    // Both downloads share the same progress and exception handlers.
                    df_sw.DataReceived += new EventHandler<DownLoadEventArgs>(FwDownloadEve);
                    df_sw.ExceptionHandle += new EventHandler(FwExceptionHandle);
                    df_sw.Start();
                }
            }
            else
            {
                Close();
            }
        }

        private void StartFirmwareUpdate()
        {
            // Unlike the software path, the firmware file keeps its own name and extension.
            string file_name = url_fw.Substring(url_fw.LastIndexOf('/') + 1);
            fw_file_path = Path.Combine(Folder.GetUpdateFolder(), file_name);
            Text = Resources.Strings.notifyIconMiddleText;
            labInfo.Text = Resources.Strings.DownloadingNewFirmwareVersion;
            if (File.Exists(fw_file_path) && firmware_checksum == Checksum.GetChecksum(fw_file_path))
            {

                FwFinished(null, null);
            }
            else
            {

                df_fw = new DownloadFile(url_fw, fw_file_path, null);
                df_fw.OverrideFile = true;
                df_fw.Finished += new EventHandler(FwFinished);
                df_fw.DataReceived += new EventHandler<DownLoadEventArgs>(FwDownloadEve);
                df_fw.ExceptionHandle += new EventHandler(FwExceptionHandle);
                df_fw.Start();
            }
        }

        /// <summary>
        /// Runs on the UI thread through FwFinished. It re-checks the checksum, unzips into a fresh
        /// FwData folder, writes FWVer.txt, and copies every .bin file to the device. It then
        /// writes a hidden SQFWVER.txt there, removes the extraction folder and keeps the archive
        /// under a versioned name. Any exception in these steps sets Error instead of Success, and
        /// the form closes either way.
        /// </summary>
        private void FwDownloadDone()
        {
            Trace.Information("download successful:" + fw_file_path);
            try
            {
                if (firmware_checksum != Checksum.GetChecksum(fw_file_path))
                {
                    throw new InvalidDataException("Checksum mismatch: " + fw_file_path);
                }
                // Any FwData left from an earlier run is removed first, so only files from this
                // archive are copied.
                string extractPath = Path.Combine(Folder.GetUpdateFolder(), @"FwData\");
                if (Directory.Exists(extractPath))
                {
                    Directory.Delete(extractPath, true);
                }
                ZipUtil decompress = new ZipUtil();
                decompress.DecompressFile(fw_file_path, extractPath);
                File.Delete(Path.Combine(extractPath, @"FWVer.txt"));
                StreamWriter sw = new StreamWriter(Path.Combine(extractPath, @"FWVer.txt"));
                sw.Write(@"SQFWVER." + Common.NewFWVer);
                sw.Close();
                string[] files = Directory.GetFiles(extractPath, "*.bin");
                foreach (string str in files)
                {
                    // Common.DevicePath is joined by plain concatenation, so it must already end
                    // with a path separator. Existing files with the same name are overwritten.
                    File.Copy(str, Common.DevicePath + Path.GetFileName(str), true);
                }                
                string fwVerPath = Path.Combine(Common.DevicePath, @"SQFWVER.txt");
                // The old file is deleted before writing, because StreamWriter could not open a
                // file that still carries the Hidden attribute set below.
                File.Delete(fwVerPath);
                sw = new StreamWriter(fwVerPath);
                sw.Write(@"SQFWVER."+Common.NewFWVer);
                sw.Close();
                File.SetAttributes(fwVerPath, FileAttributes.Hidden);
                if (Directory.Exists(extractPath))
                {
                    Directory.Delete(extractPath, true);
                }
                // The archive is stored as "SQFWVER.<NewFWVer>.zip". If that name already exists,
                // the download is deleted instead of moved.
                string fwPath = Path.Combine(Folder.GetUpdateFolder(), @"SQFWVER." + Common.NewFWVer + ".zip");
                if (File.Exists(fwPath))
                {
                    File.Delete(fw_file_path);
                }
                else
                {
                    File.Move(fw_file_path, fwPath);
                }
                labInfo.Text = Resources.Strings.UpdateFirmwareSuccessfully;
                Trace.Information("Update firmware successfully.");
                System.Threading.Thread.Sleep(1000);
                code = UpdateCode.Success;
            }
            catch
            {
                labInfo.Text = Resources.Strings.UpdateFirmwareFail;
                Trace.Error("Fail to update firmware");
                code = UpdateCode.Error;
            }
            finally
            {
                if (this.InvokeRequired)
                {
                    Invoke(new CloseWindowHandle(CloseWindow));
                }
                else
                {
                    CloseWindow();
                }
            }
        }

        /// <summary>
        /// The update starts before base.OnLoad, so a cached file can finish and close the form
        /// while it is still loading.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (string.IsNullOrEmpty(url_sw))
            {
                StartFirmwareUpdate();
            }
            else
            {
                StartSoftwareUpdate();
            }
            base.OnLoad(e);
        }

        private delegate void NotifyDelegate();

        private void ExceptionHandle()
        {
            Close();
        }

        /// <summary>
        /// A failed download only closes the form, so code and m_setupNow keep their current
        /// values.
        /// </summary>
        private void FwExceptionHandle(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                Invoke(new NotifyDelegate(ExceptionHandle));
            }
            else
            {
                ExceptionHandle();
            }
        }

        /// <summary>
        /// Fills the bar first, then checks the installer's checksum, starts it, sets SetUpNow and
        /// closes the form. A mismatch is logged, and the form closes through ExceptionHandle.
        /// </summary>
        private void SwFinished(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                Invoke(new UpdateProgressDelegate(updateProgress), 100, 100);
            }
            else
            {
                updateProgress(100, 100);
            }

            try
            {
                if (software_checksum != Checksum.GetChecksum(sw_file_path))
                {
                    throw new InvalidDataException("Checksum mismatch: " + sw_file_path);
                }
                try
                {
                    System.Diagnostics.Process.Start(sw_file_path);     
                }
                catch
                {
                    
                }
                m_setupNow = true;
                if (this.InvokeRequired)
                {
                    Invoke(new CloseWindowHandle(CloseWindow));
                }
                else
                {
                    CloseWindow();
                }
            }
            catch (Exception ex)
            {
                Trace.Error("Fail to update  software", ex);
                Invoke(new NotifyDelegate(ExceptionHandle));
            }
        }


        /// <summary>
        /// Two separate Invoke calls run the bar update and FwDownloadDone on the UI thread, where
        /// FwDownloadDone can set labInfo.
        /// </summary>
        private void FwFinished(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                Invoke(new UpdateProgressDelegate(updateProgress), 100, 100);
                Invoke(new NotifyDelegate(FwDownloadDone));
            }
            else
            {
                updateProgress(100, 100);
                FwDownloadDone();
            }
        }

        private delegate void UpdateProgressDelegate(int value, int max);

        /// <summary>
        /// Adds value to the bar and caps it at max. For example, with Value 90, value 20 and max
        /// 100, the bar ends at 100, so calling (100, 100) always fills it.
        /// </summary>
        private void updateProgress(int value, int max)
        {
            prog.Maximum = max;
            if ((prog.Value + value) > max)
            {
                prog.Value = max;
            }
            else
            {
                prog.Value += value;
            }
        }

        /// <summary>
        /// ReadCount is added to the bar on each event, so progress is the running total of the
        /// chunks received, out of TotalSize.
        /// </summary>
        private void FwDownloadEve(object obj, DownLoadEventArgs eDown)
        {
            if (this.InvokeRequired)
            {
                Invoke(new UpdateProgressDelegate(updateProgress), eDown.ReadCount, eDown.DownFileInfo.TotalSize);
            }
            else
            {
                updateProgress(eDown.ReadCount, eDown.DownFileInfo.TotalSize);
            }
        }

        /// <summary>
        /// Stops any download still running when the form closes, whether the code or the user
        /// closed it.
        /// </summary>
        private void UpdateProcess_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (df_fw != null)
            {
                df_fw.Stop();
            }
            if (df_sw != null)
            {
                df_sw.Stop();
            }
        }

        private delegate void CloseWindowHandle();
        private void CloseWindow()
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.prog = new System.Windows.Forms.ProgressBar();
            this.labInfo = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // prog
            // 
            this.prog.Location = new System.Drawing.Point(8, 48);
            this.prog.Name = "prog";
            this.prog.Size = new System.Drawing.Size(385, 23);
            this.prog.TabIndex = 0;
            // 
            // labInfo
            // 
            this.labInfo.Location = new System.Drawing.Point(2, 9);
            this.labInfo.Name = "labInfo";
            this.labInfo.Size = new System.Drawing.Size(395, 36);
            this.labInfo.TabIndex = 1;
            // 
            // UpdateProcess
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(405, 83);
            this.Controls.Add(this.labInfo);
            this.Controls.Add(this.prog);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdateProcess";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Downloading...";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UpdateProcess_FormClosing);
            this.ResumeLayout(false);
        }
    }
}
