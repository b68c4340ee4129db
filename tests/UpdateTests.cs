/*
 * Clicks Check for updates on in-process MainForms against the test update server. A package's
 * name holds its version, and Dialogs records, in order, the text of each FrmDialog that was
 * answered. UpdateProcess is also run directly with a checksum that cannot match.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;
using ZenneVio.KidCool.MiddleWare.Resources;
using ZenneVio.KidCool.Utils;
using ZenneVio.KidCool.Utils.SoftHardwareUpdate;

namespace ZenneVio.KidCool.MiddleWare.Tests
{
    /// <summary>
    /// "Check for updates" and UpdateProcess, from the tray menu against the update server stand-in.
    /// </summary>
    public class UpdateTests : TestEnv
    {
        [Fact]
        public void NoServerSaysNoInternetAccess()
        {
            // No server is started here, so the check gets no answer.
            Click(new MainForm(false), "checkForUpdatesToolStripMenuItem");
            Assert.True(Shows(Strings.MaybeNoInternetAccess));
        }

        [Fact]
        public void NothingNewerSaysUpToDate()
        {
            // A 1.0 package must give UpToDate and raise no dialog.
            AddSoftware("Setup_1.0.exe");
            StartServer();
            Click(new MainForm(false), "checkForUpdatesToolStripMenuItem");
            Assert.True(Shows(Strings.UpToDate));
            Assert.Empty(Dialogs);
        }

        [Fact]
        public void NewSoftwareIsDownloadedCheckedAndLaunched()
        {
            AddSoftware("Setup_1.1.exe");
            StartServer();
            MainForm form = new MainForm(false);
            string download = Path.Combine(UpdateFolder, "Setup_1.1.exe");

            // Answering No must leave nothing downloaded.
            Answer(DialogResult.No);
            Click(form, "checkForUpdatesToolStripMenuItem");
            Assert.Equal(new[] { Strings.HasNewVersionUpdateNow }, Dialogs);
            Assert.False(File.Exists(download));

            Answer(DialogResult.Yes);
            Click(form, "checkForUpdatesToolStripMenuItem");
            // Answering Yes downloads into the update folder; the file holds the text that
            // AddSoftware wrote.
            Assert.Equal("Setup_1.1.exe", File.ReadAllText(download));
            Assert.DoesNotContain("Fail to update", Log);

            // A second run finds the download in place and does not fetch it again.
            File.SetLastWriteTimeUtc(download, new System.DateTime(2020, 1, 1));
            Click(form, "checkForUpdatesToolStripMenuItem");
            // The third dialog is the same question. An unchanged write time shows the file was
            // not downloaded again.
            Assert.Equal(3, Dialogs.Count);
            Assert.Equal(2020, File.GetLastWriteTimeUtc(download).Year);
        }

        [Fact]
        public void NewFirmwareIsWrittenToTheCameraAndKept()
        {
            MountCamera(true);
            // The camera reports 1.01, so only the 1.02 package counts as newer.
            AddFirmware("SQFW_1.01.zip");
            AddFirmware("SQFW_1.02.zip");
            StartServer();
            Answer(DialogResult.Yes);
            Click(new MainForm(false), "checkForUpdatesToolStripMenuItem");

            Assert.Equal(new[] { Strings.HasNewVersionUpdateNowFW, Strings.UpdateFirmwareSuccessfully }, Dialogs);
            Assert.Equal("SQFW_1.02.zip", File.ReadAllText(Camera + "CAM.bin"));
            Assert.Equal("SQFWVER.1.02", File.ReadAllText(Camera + "SQFWVER.txt"));
            // The written package is kept in the update folder under the version file's name, for
            // restore to use later.
            Assert.True(File.Exists(Path.Combine(UpdateFolder, "SQFWVER.1.02.zip")));
        }

        [Fact]
        public void PackageWithAnotherChecksumIsNotInstalled()
        {
            MountCamera(true);
            AddFirmware("SQFW_1.02.zip");
            AddSoftware("Setup_1.1.exe");
            StartServer();
            // Sets Common.DevicePath to the mounted camera before UpdateProcess runs.
            ImageLib.Common.GetImportDrives();

            // The software URL and checksum go in the second and fourth places, the firmware ones
            // in the first and third. "0" can never equal a 32-digit MD5 hex string.
            UpdateProcess software = new UpdateProcess("", "http://127.0.0.1:8765/Software/Setup_1.1.exe", "", "0");
            software.ShowDialog();
            Assert.False(software.SetUpNow);

            UpdateProcess firmware = new UpdateProcess("http://127.0.0.1:8765/Firmware/SQFW_1.02.zip", "", "0", "");
            firmware.ShowDialog();
            Assert.Equal(UpdateCode.Error, firmware.UpdateCode);
            // No CAM.bin on the camera shows the mismatched package was never written.
            Assert.False(File.Exists(Camera + "CAM.bin"));
        }
    }
}
