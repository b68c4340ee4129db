/*
 * Clicks System Restore on an in-process MainForm against the test update server. The first test
 * checks that restore writes the newest firmware package, and writes the same one again after the
 * server is stopped. The second test checks the messages without a camera, and with a camera but
 * no package at all.
 */
using System.IO;
using Xunit;
using ZenneVio.KidCool.MiddleWare.Resources;

namespace ZenneVio.KidCool.MiddleWare.Tests
{
    /// <summary>
    /// "System Restore" from the tray menu.
    /// </summary>
    public class RestoreTests : TestEnv
    {
        [Fact]
        public void RestoreWritesTheNewestFirmwareThenTheKeptOneOffline()
        {
            MountCamera(true);
            AddFirmware("SQFW_1.02.zip");
            AddFirmware("SQFW_1.03.zip");
            StartServer();
            MainForm form = new MainForm(false);

            Click(form, "systemRestoreToolStripMenuItem");
            Assert.True(Shows(Strings.SystemRestoreSuccessfully));
            // AddFirmware writes the package's name into CAM.bin, so this content shows which
            // package reached the camera.
            Assert.Equal("SQFW_1.03.zip", File.ReadAllText(Camera + "CAM.bin"));
            Assert.Equal("SQFWVER.1.03", File.ReadAllText(Camera + "SQFWVER.txt"));

            StopServer();
            // Remounting gives a fresh camera back at 1.01, so the asserts below pass only if
            // restore wrote 1.03 again without the server.
            UnmountCamera();
            MountCamera(true);
            Click(form, "systemRestoreToolStripMenuItem");
            Assert.Equal("SQFW_1.03.zip", File.ReadAllText(Camera + "CAM.bin"));
            Assert.Equal("SQFWVER.1.03", File.ReadAllText(Camera + "SQFWVER.txt"));
        }

        [Fact]
        public void RestoreFailsWithoutCameraOrKeptFirmware()
        {
            MainForm form = new MainForm(false);
            Click(form, "systemRestoreToolStripMenuItem");
            Assert.True(Shows(Strings.SystemRestoreNoConnect));

            MountCamera(true);
            Click(form, "systemRestoreToolStripMenuItem");
            Assert.True(Shows(Strings.SystemRestoreFail));
            // A failed restore leaves the camera's version file untouched.
            Assert.Equal("SQFWVER.1.01", File.ReadAllText(Camera + "SQFWVER.txt"));
        }
    }
}
