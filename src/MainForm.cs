/*
 * Runs as a tray icon with a tiny, hidden, minimized form: when a camera drive is plugged in it
 * launches the photo application found in the parent of the startup folder, and its menu offers
 * update checks and a firmware restore. Update checks ask the shared SoftHardwareUpdate client for
 * firmware (only when an import drive is present) and software versions, read URL and checksum
 * from the reply's Update element, ask the user, then hand both links to UpdateProcess. System
 * restore downloads a firmware package, extracts it into FwData under the update folder, records
 * its version, and RestoreFile copies the .bin files and a version file onto the device. The
 * updating flag is shared by update and restore so a second click while one runs returns at once.
 */
using System;
using System.Windows.Forms;
using ZenneVio.KidCool.ImageLib;
using ZenneVio.KidCool.Utils;
using ZenneVio.KidCool.Controls;
using System.IO;
using System.Diagnostics;
using System.Xml;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Reflection;
using System.Drawing;
using ZenneVio.KidCool.MiddleWare.Resources;
using ZenneVio.KidCool.Utils.SoftHardwareUpdate;
using HttpDownload = ZenneVio.KidCool.Utils.HttpDownload;
using Common = ZenneVio.KidCool.ImageLib.Common;
using Trace = ZenneVio.KidCool.Utils.Trace;

namespace ZenneVio.KidCool.MiddleWare
{
    public partial class MainForm : Form
    {
        #region Field
        /// <summary>
        /// Window message number for a window being shown or hidden; WndProc compares each incoming
        /// message with it.
        /// </summary>
        const int WM_SHOWWINDOW = 0x00000018;
        private RegistryKey m_keyApp = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);

        /// <summary>
        /// One update client reused for every version query made by CheckingVersion,
        /// HardAndSoftwareUpdate and the restore handler.
        /// </summary>
        SoftHardwareUpdate m_update = new SoftHardwareUpdate();
        /// <summary>
        /// Source of DevicePlugin events; each event hands the new drive path to
        /// StartPhotoSoftware.
        /// </summary>
        private DigitalCameraDevice _driverDetector;
        /// <summary>
        /// When true the constructor runs an update check straight away; set from the
        /// parent-control config or from the startUpdate argument.
        /// </summary>
        private bool m_autoSoftwareUpdate;
        /// <summary>
        /// File name of the updater program, started from the parent of the startup folder when the
        /// current user has the guest role.
        /// </summary>
        static string updateName = "ZenneVio Photo Software Update.exe";
        /// <summary>
        /// Set while an update or restore runs; both handlers return immediately if it is already
        /// set, and clear it when they finish.
        /// </summary>
        private bool updating = false;
        private string fwLink = string.Empty;
        /// <summary>
        /// Read by pp_ErrorDataReceived: a non-empty value selects the software caption, otherwise
        /// the firmware caption is used.
        /// </summary>
        private string swLink = string.Empty;
        #endregion

        #region Constructor

        /// <summary>
        /// Normal start path: uses the shared detector instance, loads the parent-control config,
        /// moves its file into the app folder, then runs an update check only if that config allows
        /// automatic updates.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            GetResources();
            notifyIconMiddle.Icon = ZenneVio.KidCool.MiddleWare.Properties.Resources.background;
            _driverDetector = DigitalCameraDevice.Instance;
            _driverDetector.DevicePlugin +=
                new DigitalCameraDevice.DeviceEventHandler(_driverDetector_DevicePlugin);

            PCCfgObject.GetCfgValues();

            // CopyUserDataToAppFolder returns the path to use from now on, and FilePath is pointed
            // at it before the config is read again.
            string cfgPath = Folder.CopyUserDataToAppFolder(ParentControlCfg.FilePath);
            ParentControlCfg.FilePath = cfgPath;

            // Read a second time so that IsAllowAutoUpdate reflects the copy in the app folder
            // rather than the original location.
            PCCfgObject.GetCfgValues();
            m_autoSoftwareUpdate = PCCfgObject.IsAllowAutoUpdate;
            if (m_autoSoftwareUpdate)
            {
                HardAndSoftwareUpdate();
            }
        }

        /// <summary>
        /// Alternate start path: creates its own detector instead of the shared instance, does not
        /// read the config, forces an update check when startUpdate is true, and launches the photo
        /// software if an import drive is already attached.
        /// </summary>
        public MainForm(bool startUpdate)
        {
            InitializeComponent();
            GetResources();
            notifyIconMiddle.Icon = ZenneVio.KidCool.MiddleWare.Properties.Resources.background;
            _driverDetector = new DigitalCameraDevice();
            _driverDetector.DevicePlugin +=
                new DigitalCameraDevice.DeviceEventHandler(_driverDetector_DevicePlugin);

            if (startUpdate)
            {
                m_autoSoftwareUpdate = true;
            }
            // The field starts out false here, so this check runs only when startUpdate was true.
            if (m_autoSoftwareUpdate)
            {
                HardAndSoftwareUpdate();
            }

            // Only the first import drive is used; any further drives present at start are not
            // launched for.
            if (Common.GetImportDrives().Count > 0)
            {
                StartPhotoSoftware(Common.GetImportDrives()[0]);
            }
        }
        #endregion

        #region Now Access to Register

        /// <summary>
        /// Hides the form whenever a WM_SHOWWINDOW message arrives, so only the tray icon stays
        /// visible; any exception from Hide is swallowed so the message still reaches base.WndProc.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            try
            {
                {
                    if (m.Msg == WM_SHOWWINDOW)
                    {
                        this.Hide();
                    }
                }
            }
            catch (Exception)
            {
            }
            base.WndProc(ref m);
        }
        #endregion

        #region Events

        /// <summary>
        /// Every plug-in event is treated the same way: the new drive path goes straight to
        /// StartPhotoSoftware.
        /// </summary>
        private void _driverDetector_DevicePlugin(
             object sender, DriveDetectorEventArgs e)
        {
            StartPhotoSoftware(e.Drive);
        }

        /// <summary>
        /// exit the program
        /// </summary>
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The tray icon is hidden before Environment.Exit ends the process, so it is removed
            // from the notification area right away.
            notifyIconMiddle.Visible = false;
            Environment.Exit(Environment.ExitCode);
        }

        /// <summary>
        /// Start photo software
        /// </summary>
        /// <param name="devicePath"></param>
        private void StartPhotoSoftware(string devicePath)
        {
            // The device is first scanned for .jpg files in all subfolders: an IOException is
            // logged and stops the launch, an ArgumentException is logged but the launch goes
            // ahead, and finding no files is only logged.
            try
            {
                string[] filesInDevice = Directory.GetFiles(devicePath, "*.jpg",
                    SearchOption.AllDirectories);
                if (filesInDevice.Length == 0)
                {
                    Trace.Error("no files");
                }
            }
            catch (IOException ioEx)
            {
                Trace.Error("Read remove device IO ERROR!", ioEx);
                return;
            }
            catch (ArgumentException argEx)
            {
                Trace.Error("Read remove device ArgumentException!", argEx);
            }
            try
            {
                // When SysParas.CheckPhotoSoftwareStart returns true, nothing is started.
                if (SysParas.CheckPhotoSoftwareStart())
                {
                    return;
                }

                // The executable is looked for one folder above the startup folder; for example a
                // startup folder C:\App\MiddleWare gives C:\App\ZenneVio Photo Software.exe. Any
                // failure to start it is only logged.
                DirectoryInfo parentInfo =
                    new DirectoryInfo(Application.StartupPath).Parent;
                string appFilePath = Path.Combine(parentInfo.FullName,
                    "ZenneVio Photo Software.exe");
                Process.Start(appFilePath);
            }
            catch (Exception ex)
            {
                Trace.Error("Can not be run Kid Tough Digital Photo Camera", ex);
            }
        }

        /// <summary>
        /// Get resources for the program
        /// </summary>
        private void GetResources()
        {
            // The culture from ResourceCulture is set on Strings before any string is read, so the
            // menu items and tray tooltip replace the designer texts with text in that culture.
            ResourceCulture rm = new ResourceCulture();
            Strings.Culture = rm.CI;
            checkForUpdatesToolStripMenuItem.Text = Strings.CheckForUpdates;
            systemRestoreToolStripMenuItem.Text = Strings.SystemRestore;
            exitToolStripMenuItem.Text = Strings.Exit;
            notifyIconMiddle.Text = Strings.notifyIconMiddleText;
        }

        /// <summary>
        /// Checking program version
        /// </summary>
        /// <param name="bShowNotAvailable"></param>
        private void CheckingVersion(bool bShowNotAvailable)
        {
            // Queries firmware and software versions and shows one balloon: a no-internet notice
            // when neither server answered; otherwise, only when bShowNotAvailable is true, the
            // new versions found or an up-to-date notice.
            Trace.Information("Checking Version");
            string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            string firmwareVersion = "";
            bool isSoftNetAccessible = false;
            bool isFirmwareNetAccessible = false;
            bool isSoftNeedUpdate = false;
            bool isFirmwareNeedUpdate = false;
            string softVersion = string.Empty;
            string firmwareNewVersion = string.Empty;
            if (Common.GetImportDrives().Count > 0)
            {
                firmwareVersion = "";
            }
            string firmwareRe = m_update.GetLatestVersionInfo(firmwareVersion,
                UpdateType.Firmware, ref isFirmwareNetAccessible);

            string softRe = m_update.GetLatestVersionInfo(version,
               UpdateType.Software, ref isSoftNetAccessible);
            // A firmware reply that contains "W3C" is counted as if the firmware server were not
            // reachable.
            if (firmwareRe.IndexOf("W3C") != -1)
            {
                isFirmwareNetAccessible = false;
            }
            if (!(isFirmwareNetAccessible || isSoftNetAccessible))
            {
                notifyIconMiddle.ShowBalloonTip(2000, Strings.notifyIconMiddleText,
                    Strings.MaybeNoInternetAccess, ToolTipIcon.Info);
                return;
            }
            if (isFirmwareNetAccessible && firmwareRe.Trim() != "Not Available")
            {
                isFirmwareNeedUpdate = true;
                // The version is the text before the first '&' with the prefix removed; for
                // example "UpdateVersion=2.1&URL=x" gives "2.1".
                int pos = firmwareRe.IndexOf('&');
                firmwareNewVersion = firmwareRe.Substring(0, pos).Replace("UpdateVersion=", string.Empty);
            }
            if (isSoftNetAccessible && softRe.Trim() != "Not Available")
            {
                isSoftNeedUpdate = true;
                int pos = softRe.IndexOf('&');
                softVersion = softRe.Substring(0, pos).Replace("UpdateVersion=", string.Empty);
            }
            // Balloon choice: both new gives both versions on two lines, software only or firmware
            // only gives that one version, and neither gives the up-to-date notice.
            if (bShowNotAvailable)
            {
                if (isSoftNeedUpdate)
                {
                    if (isFirmwareNeedUpdate)
                    {
                        notifyIconMiddle.ShowBalloonTip(2000, Strings.notifyIconMiddleText,
                            Strings.HasNewHardwareVersion + firmwareNewVersion + "\r\n" + Strings.Hasnewsoftwareversion + softVersion,
                            ToolTipIcon.Info);
                        return;
                    }
                }
                if (isSoftNeedUpdate && !isFirmwareNeedUpdate)
                {
                    notifyIconMiddle.ShowBalloonTip(2000, Strings.notifyIconMiddleText,
                        Strings.Hasnewsoftwareversion + softVersion, ToolTipIcon.Info);
                    return;
                }
                if (!isSoftNeedUpdate)
                {
                    if (isFirmwareNeedUpdate)
                    {
                        notifyIconMiddle.ShowBalloonTip(2000, Strings.notifyIconMiddleText,
                            Strings.HasNewHardwareVersion + firmwareNewVersion, ToolTipIcon.Info);
                        return;
                    }
                }

                notifyIconMiddle.ShowBalloonTip(2000, Strings.notifyIconMiddleText,
                    Strings.UpToDate, ToolTipIcon.Info);
            }
        }

        
        /// <summary>
        /// A guest on XP gets a no-administrator dialog and nothing more; a guest on any other OS
        /// starts the updater program with "-n" and returns; otherwise firmware and software are
        /// checked here and the user is asked whether to update.
        /// </summary>
        private void HardAndSoftwareUpdate()
        {
            SysParas.GetSystemInfo();
            if (SysParas.OSInfo.ToLower().IndexOf("xp") != -1 && DetectPermissions.GetGuestRole())
            {
                FrmDialog dialog = new FrmDialog(Strings.notifyIconMiddleText,
                    Strings.YouDoNotHaveAdministratorRightToRunThisProgram,
                    ZenneVio.KidCool.Utils.Common.MyDialogType.One);
                dialog.ShowDialog(this);
                return;
            }

            if (DetectPermissions.GetGuestRole())
            {
                try
                {
                    DirectoryInfo parentInfo =
                       new DirectoryInfo(Application.StartupPath).Parent;

                    string destFilePath = Path.Combine(parentInfo.FullName,
                    updateName);
                    Process.Start(destFilePath, "-n"); //update in normal role
                }
                catch (Exception ex)
                {
                    Trace.Error("start update exe", ex);
                }
                return;
            }

            // Blocks reentry while a previous update or restore is still running.
            if (updating)
            {
                return;
            }

            bool isNetAccessible = false;
            updating = true;
            string firmwareDownloadLink = string.Empty;
            string softDownloadLink = string.Empty;
            string softChecksum = string.Empty;
            string firmwareChecksum = string.Empty;
            Trace.Information(
                "Common.GetImportDrives().Count:" + Common.GetImportDrives().Count.ToString());
            // Firmware is only checked when at least one import drive is attached; without one the
            // firmware link stays empty.
            if (Common.GetImportDrives().Count >= 1)
            {
                #region Update Hardware
                string fwVerCode = Common.GetFWVersionInfo();

                // An empty firmware version code skips the firmware query, leaving the firmware
                // link empty.
                if (fwVerCode != "")
                {
                    string result = m_update.GetLatestVersionInfo(fwVerCode, UpdateType.Firmware,
                        ref isNetAccessible);
                    if (isNetAccessible)
                    {
                        try
                        {
                            // The reply is prefixed with an XML declaration and parsed with no
                            // resolver, so no external resources are fetched; the first Update
                            // element gives NewVersion (kept in Common.NewFWVer), URL and
                            // Checksum. Any parse error or missing attribute clears the link, so
                            // firmware is left out of the offer.
                            XmlDocument doc = new XmlDocument();
                            doc.XmlResolver = null;
                            doc.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + result);
                            XmlNode versionNode = doc.SelectSingleNode("//Update");
                            Common.NewFWVer = versionNode.Attributes["NewVersion"].Value;
                            firmwareDownloadLink = versionNode.Attributes["URL"].Value;
                            firmwareChecksum = versionNode.Attributes["Checksum"].Value;

                        }
                        catch
                        {
                            firmwareDownloadLink = "";
                        }

                    }
                    else if (!isNetAccessible)
                    {
                        notifyIconMiddle.ShowBalloonTip(2000, Strings.notifyIconMiddleText,
                            Strings.MaybeNoInternetAccess, ToolTipIcon.Info);
                    }
                    else
                    {
                        firmwareDownloadLink = string.Empty;
                    }
                }
                #endregion
            }

            #region Update Software
            string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            // Reset so that this flag, which also decides the final up-to-date balloon, reflects
            // only the software query.
            isNetAccessible = false;
            string softResult = m_update.GetLatestVersionInfo(version,
                 UpdateType.Software, ref isNetAccessible);
            if (isNetAccessible)
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    // Same parsing as for firmware but without NewVersion; a failure clears the
                    // software link.
                    doc.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + softResult);
                    XmlNode versionNode = doc.SelectSingleNode("//Update");
                    softDownloadLink = versionNode.Attributes["URL"].Value;
                    softChecksum = versionNode.Attributes["Checksum"].Value;

                }
                catch
                {
                    softDownloadLink = "";
                }

            }
            else if (!isNetAccessible)
            {
                notifyIconMiddle.ShowBalloonTip(2000, Strings.notifyIconMiddleText,
                    Strings.MaybeNoInternetAccess, ToolTipIcon.Info);
            }
            else
            {
                softDownloadLink = string.Empty;
            }
            #endregion

            #region Both
            // The update dialog appears if either link was found; a software link selects the
            // software wording even when firmware is also pending, and only a firmware-only result
            // uses the firmware wording.
            if (!string.IsNullOrEmpty(softDownloadLink) ||
               !string.IsNullOrEmpty(firmwareDownloadLink))
            {
                FrmDialog dialog = null;
                if (!string.IsNullOrEmpty(softDownloadLink))
                {
                    dialog = new FrmDialog(Strings.notifyIconMiddleText,
                    Strings.HasNewVersionUpdateNow, ZenneVio.KidCool.Utils.Common.MyDialogType.Two);
                }
                else
                {
                    dialog = new FrmDialog(Strings.notifyIconMiddleTextFW, Strings.HasNewVersionUpdateNowFW,
                       ZenneVio.KidCool.Utils.Common.MyDialogType.Two);
                }
                if (dialog.ShowDialog(this) == DialogResult.Yes)
                {
                    // Both links and checksums are passed on; either pair may be empty when only
                    // one kind of update was found.
                    UpdateProcess up = new UpdateProcess(firmwareDownloadLink,
                          softDownloadLink,
                      firmwareChecksum, softChecksum);
                    up.ShowDialog();
                    // SetUpNow hides the form, and a Success code shows a one-button dialog in
                    // firmware style.
                    if (up.SetUpNow)
                    {
                        this.Hide();
                    }
                    if (up.UpdateCode == UpdateCode.Success)
                    {
                        FrmDialog dia = new FrmDialog(Strings.notifyIconMiddleText,
                     Strings.UpdateFirmwareSuccessfully, ZenneVio.KidCool.Utils.Common.MyDialogType.One);
                        dia.Change2FirmwareStyle();
                        dia.ShowDialog(this);
                    }
                }
            }
            else if (isNetAccessible)
            {
                notifyIconMiddle.ShowBalloonTip(2000, Strings.notifyIconMiddleText,
                    Strings.UpToDate, ToolTipIcon.Info);
                Trace.Information("Up to date");
            }
            #endregion
            // Cleared last so a later menu click can start a new check.
            updating = false;
        }

        /// <summary>
        /// Shows the text of a data event in a one-button dialog, with a caption chosen by whether
        /// swLink holds a link.
        /// </summary>
        private void pp_ErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            FrmDialog fdlg = null;
            if (!string.IsNullOrEmpty(swLink))
            {
                fdlg = new FrmDialog(Strings.notifyIconMiddleText,
                   e.Data, ZenneVio.KidCool.Utils.Common.MyDialogType.One);
            }
            else
            {
                fdlg = new FrmDialog(Strings.notifyIconMiddleTextFW, e.Data, ZenneVio.KidCool.Utils.Common.MyDialogType.One);
            }

            fdlg.ShowDialog(this);
        }

        /// <summary>
        /// The menu check runs the same path as the automatic check at start, guest and permission
        /// checks included.
        /// </summary>
        private void checkForUpdatesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            HardAndSoftwareUpdate();
        }

        /// <summary>
        /// Needs an import drive. With network access it downloads the firmware package named in
        /// the server reply, extracts it into FwData, records its version and installs it; without
        /// access it installs what an earlier online restore left in FwData.
        /// </summary>
        private void systemRestoreToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (updating)
            {
                return;
            }
            bool isNetAccessible = false;
            updating = true;
            string downloadLink = string.Empty;
            if (Common.GetImportDrives().Count >= 1)
            {
                string fwVerCode = Common.GetFWVersionInfo();
                fwVerCode = "1.01";
                if (Common.DevicePath != "")
                {
                    // get the Hardware version
                    string result = m_update.GetLatestVersionInfo(fwVerCode,
                    UpdateType.Firmware, ref isNetAccessible);
                    //copy it to the updatefolder
                    try
                    {
                        if (isNetAccessible)
                        {
                            XmlDocument doc = new XmlDocument();
                            doc.XmlResolver = null;
                            doc.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + result);
                            XmlNode versionNode = doc.SelectSingleNode("//Update");
                            Common.NewFWVer = versionNode.Attributes["NewVersion"].Value;
                            downloadLink = versionNode.Attributes["URL"].Value;
                            // The local file name is the text after the last '/', for example
                            // ".../files/fw_2.zip" gives "fw_2.zip", saved in the update folder
                            // and overwritten if present.
                            string fileName = downloadLink.Substring(downloadLink.LastIndexOf('/') + 1);
                            string updateFolderPath = Path.Combine(Folder.GetUpdateFolder(), fileName);
                            HttpDownload.DownloadFile down = new HttpDownload.DownloadFile(downloadLink, updateFolderPath, null);
                            down.OverrideFile = true;
                            down.StartSingle();

                            // decompress the file to the FwData folder
                            string fwDataFolderPath = Path.Combine(Folder.GetUpdateFolder(), @"FwData\");
                            // The old FwData folder is removed first so the extracted set holds
                            // only files from the new package.
                            if (Directory.Exists(fwDataFolderPath))
                            {
                                Directory.Delete(fwDataFolderPath, true);
                            }
                            ZipUtil z = new ZipUtil();
                            z.DecompressFile(updateFolderPath,
                                fwDataFolderPath);// extract

                            // refresh 
                            File.Delete(Path.Combine(fwDataFolderPath, "FWVer.txt"));
                            // FWVer.txt keeps "SQFWVER." plus the new version; the offline branch
                            // reads it back and passes it to RestoreFile, so an offline restore
                            // reapplies the last downloaded firmware.
                            StreamWriter wr = new StreamWriter(Path.Combine(fwDataFolderPath, "FWVer.txt"));
                            wr.Write("SQFWVER." + Common.NewFWVer);
                            wr.Close();
                            RestoreFile("SQFWVER." + Common.NewFWVer, RestoreType.Backup);
                        }
                        else
                        {
                            // If FwData or FWVer.txt does not exist the reader throws, and the
                            // catch below shows the restore-failed balloon.
                            string fwDataFolderPath = Path.Combine(Folder.GetUpdateFolder(), @"FwData\");
                            StreamReader sr = new StreamReader(Path.Combine(fwDataFolderPath, "FWVer.txt"));
                            string oldVersion = sr.ReadToEnd();
                            sr.Close();
                            RestoreFile(oldVersion, RestoreType.Default);
                        }
                    }
                    catch
                    {
                        // Any failure in download, extraction, copying or writing ends in this
                        // balloon; updating is still cleared afterwards.
                        notifyIconMiddle.ShowBalloonTip(2000, Strings.notifyIconMiddleText,
                        Strings.SystemRestoreFail, ToolTipIcon.Info);
                    }

                }
            }
            else
            {
                // Reached only when no import drive is attached.
                notifyIconMiddle.ShowBalloonTip(2000, Strings.notifyIconMiddleText,
                       Strings.SystemRestoreNoConnect, ToolTipIcon.Info);
            }
            updating = false;
        }

        /// <summary>
        /// Copies every .bin file from FwData to the device root, overwriting existing copies, then
        /// rewrites SQFWVER.txt on the device with the given version string, marks it hidden and
        /// shows a success balloon.
        /// </summary>
        private void RestoreFile(string newVersion, RestoreType restoreType)
        {
            // copy bin in FwData folder to cameras root folder
            string fwDataFolderPath = Path.Combine(Folder.GetUpdateFolder(), @"FwData\");
            string[] binFile = Directory.GetFiles(fwDataFolderPath, "*.bin");
            foreach (string fileName in binFile)
            {
                // Plain concatenation, so DevicePath must end with a separator; for example "E:\"
                // plus "fw.bin" gives "E:\fw.bin".
                File.Copy(fileName, Common.DevicePath + Path.GetFileName(fileName), true);
            }
            // create the new version file
            {
                string newFile = Path.Combine(Common.DevicePath, "SQFWVER.txt");
                // Deleting first lets the writer create the file again, since creating over an
                // existing hidden file is refused; the new copy is hidden again after writing.
                File.Delete(newFile);
                StreamWriter wr = new StreamWriter(newFile);
                wr.Write(newVersion);
                wr.Close();
                File.SetAttributes(newFile, FileAttributes.Hidden);
                notifyIconMiddle.ShowBalloonTip(2000, Strings.notifyIconMiddleText,
                        Strings.SystemRestoreSuccessfully, ToolTipIcon.Info);

            }
        }
        #endregion

    }
}
