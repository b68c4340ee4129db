/*
 * Constructing MainForm points ParentControlCfg.FilePath at the user's copy in DataFolder. The
 * automatic update check then runs only when that copy allows it. A log line containing
 * CheckStarted marks that the check began.
 */
using System.IO;
using Xunit;
using ZenneVio.KidCool.Utils;

namespace ZenneVio.KidCool.MiddleWare.Tests
{
    /// <summary>
    /// MainForm(): the parent-control settings and the automatic update check.
    /// </summary>
    public class SettingsTests : TestEnv
    {
        private const string CheckStarted = "Common.GetImportDrives().Count";

        [Fact]
        public void UserCopyOfTheSettingsDecidesTheAutomaticCheck()
        {
            string shipped = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "ParentControl.xml");
            // FilePath is static, so it is reset to the shipped file before each construction.
            ParentControlCfg.FilePath = shipped;
            new MainForm();
            string copy = Path.Combine(DataFolder, "ParentControl.xml");
            Assert.Equal(copy, ParentControlCfg.FilePath);
            // With the shipped settings, no check line may be logged.
            Assert.False(File.Exists(Path.Combine(DataFolder, "MiddleWare.log")) && Log.Contains(CheckStarted));

            // Turning every "false" in the user's copy into "true" enables the check on the next
            // start.
            File.WriteAllText(copy, File.ReadAllText(shipped).Replace("false", "true"));
            ParentControlCfg.FilePath = shipped;
            new MainForm();
            Assert.Contains(CheckStarted, Log);
            // The existing copy is kept rather than replaced by the shipped file.
            Assert.Contains("true", File.ReadAllText(copy));
        }
    }
}
