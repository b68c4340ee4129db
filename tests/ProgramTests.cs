/*
 * Runs the built program as separate processes and checks it from outside. It uses the program's
 * log and a started.log file in the build folder, whose lines the tests read as launches of the
 * photo programs. It also drives the tray menu with xdotool.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ZenneVio.KidCool.MiddleWare.Tests
{
    /// <summary>
    /// The built program, started as the README says, on the test's display with a system tray.
    /// </summary>
    public class ProgramTests : TestEnv
    {
        private readonly string m_started = Path.Combine(Build, "started.log");

        [Fact]
        public void StartsOnceShowsTheTrayMenuAndExits()
        {
            // trayer provides a system tray at the top right of the display for the program's
            // icon; it is killed in finally.
            Process tray = Process.Start("trayer", "--edge top --align right --widthtype pixel --width 100 --height 24");
            try
            {
                Process first = StartProgram("");
                // Waits until the first copy has logged that it took the single-instance mutex.
                WaitFor(() => File.Exists(Path.Combine(DataFolder, "MiddleWare.log")) && Log.Contains("Middleware CreateMutex"));
                // The second copy must end on its own within 20 seconds while the first copy holds
                // the mutex.
                Assert.True(StartProgram("").WaitForExit(20000));
                // Gives the tray icon time to appear before it is clicked.
                Thread.Sleep(2000);
                // A right click on the tray icon opens the menu; its last item is Exit.
                Run("xdotool", "mousemove", (Screen.PrimaryScreen.Bounds.Width - 12).ToString(), "12", "click", "3",
                    "sleep", "1", "key", "Up", "Return");
                // Choosing Exit from the menu must end the first copy.
                Assert.True(first.WaitForExit(20000));
                // Exactly one CreateMutex line shows the second copy never reached that step.
                Assert.Single(Log.Split('\n'), line => line.Contains("Middleware CreateMutex"));
            }
            finally
            {
                tray.Kill();
            }
        }

        [Fact]
        public void PluggedCameraStartsThePhotoProgramOnce()
        {
            // The camera is mounted before the program starts, and the program launches the photo
            // program for it.
            MountCamera(true);
            Process program = StartProgram("");
            try
            {
                WaitFor(() => File.Exists(m_started));
                UnmountCamera();
                // 2.5 seconds spans more than two of the one-second drive polls, so the unplug and
                // replug are both seen. Still, only one launch may be recorded.
                Thread.Sleep(2500);
                MountCamera(true);
                Thread.Sleep(2500);
                Assert.Single(File.ReadAllLines(m_started));

                // Once the photo program is gone, plugging in a camera with DCIM but no picture
                // folder launches it again and logs "no files".
                KillStandIns();
                UnmountCamera();
                Thread.Sleep(2500);
                MountCamera(false);
                WaitFor(() => File.ReadAllLines(m_started).Length == 2);
                Assert.Equal("ZenneVio Photo Software.exe started", File.ReadAllLines(m_started)[1]);
                Assert.Contains("no files", Log);
            }
            finally
            {
                program.Kill();
            }
        }

        [Fact]
        public void StartWithDashIAsNonAdministratorStartsTheUpdaterInNormalRole()
        {
            Directory.CreateDirectory(Home);
            // started.log and the new home folder are made writable because the program runs below
            // as uid 65534.
            File.WriteAllText(m_started, "");
            // A copy of the X authority file in that home lets the unprivileged user open the
            // display.
            File.Copy(System.Environment.GetEnvironmentVariable("XAUTHORITY"), Home + "/display");
            Run("chmod", "a+rw", Home, Home + "/display", m_started);
            Process program = StartProgram("-i", "HOME=" + Home + " XAUTHORITY=" + Home + "/display setpriv --reuid=65534 --regid=65534 --clear-groups");
            try
            {
                // Started with -i by a non-administrator, the program must launch the updater with
                // -n.
                WaitFor(() => File.ReadAllText(m_started).Contains("ZenneVio Photo Software Update.exe started -n"));
            }
            finally
            {
                program.Kill();
            }
        }
    }
}
