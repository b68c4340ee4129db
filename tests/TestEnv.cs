/*
 * Each test class derives from TestEnv, and xUnit creates and disposes one instance per test. Each
 * instance gets a fresh home folder, into which XDG_CONFIG_HOME is pointed. Firmware and software
 * packages are made under it and served by a Python script on port 8765. The camera is a bind
 * mount of a fresh copy of stubs/camera. A WinForms timer answers FrmDialogs. Parallel runs are
 * off because tests share the port, the mount point, build files, process names and the
 * environment.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZenneVio.KidCool.Controls;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenneVio.KidCool.MiddleWare.Tests
{
    /// <summary>
    /// A test's surroundings: its own user data folder, the update server stand-in on a folder of
    /// packages, a copy of the camera stand-in mounted as a drive, and answers to the program's dialogs.
    /// </summary>
    public class TestEnv : IDisposable
    {
        /// <summary>
        /// The repository root is taken as four folders above the test binaries.
        /// </summary>
        public static readonly string Repo = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));
        public static readonly string Build = Path.Combine(Repo, "build");
        /// <summary>
        /// A new GUID per instance gives each test its own home folder.
        /// </summary>
        public readonly string Home = Path.Combine(Path.GetTempPath(), "middleware-test-" + Guid.NewGuid().ToString("N"));
        public readonly string DataFolder;
        /// <summary>
        /// Ends with "/" so that Camera + "CAM.bin" forms a path on the camera.
        /// </summary>
        public readonly string Camera = Path.Combine(Build, "test-camera") + "/";
        public readonly List<string> Dialogs = new List<string>();
        private readonly string m_cameraFiles = Path.Combine(Build, "test-camera-files");
        private readonly System.Windows.Forms.Timer m_answerer = new System.Windows.Forms.Timer();
        private DialogResult m_answer;
        private Process m_server;
        private bool m_mounted;

        public TestEnv()
        {
            // Set for the whole test process before any folder lookup; child processes started
            // later inherit it.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Home);
            // Matches Folder.GetUserDataFolder, ApplicationData/KidCool, when ApplicationData
            // resolves under XDG_CONFIG_HOME.
            DataFolder = Path.Combine(Home, "KidCool");
            // Clears processes and launch records left by an earlier test.
            KillStandIns();
            File.Delete(Path.Combine(Build, "started.log"));
        }

        public string Log
        {
            get { return File.ReadAllText(Path.Combine(DataFolder, "MiddleWare.log")); }
        }

        public string UpdateFolder
        {
            get { return Path.Combine(DataFolder, "Update"); }
        }

        public void AddFirmware(string name)
        {
            // Each package is a zip with one entry, CAM.bin, whose text is the package's file
            // name, so tests can tell packages apart by the camera's file.
            using (ZipArchive zip = ZipFile.Open(Path.Combine(Packages("Firmware"), name), ZipArchiveMode.Create))
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry("CAM.bin").Open()))
            {
                writer.Write(name);
            }
        }

        public void AddSoftware(string name)
        {
            File.WriteAllText(Path.Combine(Packages("Software"), name), name);
        }

        private string Packages(string type)
        {
            // CreateDirectory returns the folder whether it is new or already there.
            return Directory.CreateDirectory(Path.Combine(Home, "packages", type)).FullName;
        }

        public void StartServer()
        {
            m_server = Process.Start(new ProcessStartInfo("python3",
                "'" + Repo + "/stubs/update_server.py' '" + Home + "/packages' 8765") { UseShellExecute = false });
            // Polls for up to about 20 seconds until a TCP connection to the port succeeds, so the
            // server is listening before the test goes on.
            WaitFor(delegate
            {
                try
                {
                    new TcpClient("127.0.0.1", 8765).Close();
                    return true;
                }
                catch (SocketException)
                {
                    return false;
                }
            });
        }

        public void StopServer()
        {
            // Waits for the exit after Kill, and clears m_server so Dispose does not stop it
            // again.
            m_server.Kill();
            m_server.WaitForExit();
            m_server = null;
        }

        /// <summary>
        /// Mounts a fresh copy of stubs/camera (firmware 1.01) at Camera.
        /// </summary>
        public void MountCamera(bool withPictures)
        {
            // Recopying from stubs every time gives a camera at firmware 1.01 with no earlier
            // writes.
            Run("rm", "-rf", m_cameraFiles);
            Run("cp", "-r", Path.Combine(Repo, "stubs/camera"), m_cameraFiles);
            if (!withPictures)
            {
                // DCIM itself stays, so the drive still counts as a camera, just without the
                // picture folder.
                Run("rm", "-r", Path.Combine(m_cameraFiles, "DCIM/100MEDIA"));
            }
            Directory.CreateDirectory(Camera);
            Run("mount", "--bind", m_cameraFiles, Camera);
            m_mounted = true;
        }

        public void UnmountCamera()
        {
            Run("umount", Camera);
            m_mounted = false;
        }

        public static void Run(string file, params string[] args)
        {
            // Each argument is wrapped in single quotes so spaces stay inside one argument. Any
            // exit code other than 0 fails the test.
            Process process = Process.Start(new ProcessStartInfo(file, string.Join(" ", args.Select(a => "'" + a + "'"))) { UseShellExecute = false });
            process.WaitForExit();
            Assert.Equal(0, process.ExitCode);
        }

        /// <summary>
        /// Starts the built program as the README's start command does, through the command runner
        /// (such as setpriv) where one is given.
        /// </summary>
        public static Process StartProgram(string args, string runner = "")
        {
            // env runs the runner prefix, such as variable assignments and setpriv, and then mono.
            // The program's arguments are appended unquoted.
            ProcessStartInfo info = new ProcessStartInfo("env", runner + " mono '" + Build + "/app/MiddleWare.exe' " + args);
            info.UseShellExecute = false;
            // MONO_IOMAP=all makes Mono match paths without regard to case or backslashes.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(info);
        }

        /// <summary>
        /// From now on, answers each FrmDialog the program shows by its button for answer (or OK), and
        /// keeps its text in Dialogs.
        /// </summary>
        public void Answer(DialogResult answer)
        {
            // The answer is replaced on each call. Removing the handler before adding it keeps
            // exactly one handler however often Answer is called.
            m_answer = answer;
            m_answerer.Interval = 100;
            m_answerer.Tick -= AnswerDialogs;
            m_answerer.Tick += AnswerDialogs;
            // A WinForms timer only ticks while a message loop runs, such as a dialog's modal loop
            // or WaitFor's DoEvents.
            m_answerer.Start();
        }

        private void AnswerDialogs(object sender, EventArgs e)
        {
            // Tag marks a dialog as answered so a dialog that is still closing is not clicked
            // twice. ToList copies the list because clicking closes forms and changes OpenForms.
            foreach (FrmDialog dialog in Application.OpenForms.OfType<FrmDialog>().Where(d => d.Visible && d.Tag == null).ToList())
            {
                dialog.Tag = m_answer;
                Dialogs.Add(dialog.Controls[0].Text);
                // Clicks the first button whose result is the answer or OK. With Answer(No), a Two
                // dialog gets No, while a One dialog has only OK and gets OK.
                dialog.Controls.OfType<Button>().First(b => b.DialogResult == m_answer || b.DialogResult == DialogResult.OK).PerformClick();
            }
        }

        public static void Click(MainForm form, string menuItem)
        {
            // Reads the private instance field of that name from MainForm; PerformClick then runs
            // the item's handler on this thread before returning.
            ToolStripMenuItem item = (ToolStripMenuItem)typeof(MainForm)
                .GetField(menuItem, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            item.PerformClick();
        }

        /// <summary>
        /// Whether a balloon (or another window) with this text is showing.
        /// </summary>
        public static bool Shows(string text)
        {
            // Matches by window title, among visible forms only.
            return Application.OpenForms.Cast<Form>().Any(f => f.Visible && f.Text == text);
        }

        public static void WaitFor(Func<bool> condition)
        {
            // Up to 200 polls 100 ms apart, about 20 seconds, pumping messages each time. The
            // final Assert evaluates the condition once more.
            for (int i = 0; i < 200 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }
            Assert.True(condition());
        }

        public static void KillStandIns()
        {
            foreach (Process process in Process.GetProcessesByName("ZenneVio Photo Software")
                .Concat(Process.GetProcessesByName("ZenneVio Photo Software Update")))
            {
                // Waiting for each exit makes sure the process is gone before the caller goes on.
                process.Kill();
                process.WaitForExit();
            }
        }

        public void Dispose()
        {
            m_answerer.Dispose();
            // ToList copies the list because disposing a form removes it from OpenForms.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                form.Dispose();
            }
            if (m_server != null)
            {
                StopServer();
            }
            // Unmounts only when this instance left the camera mounted, since UnmountCamera fails
            // the test if umount fails.
            if (m_mounted)
            {
                UnmountCamera();
            }
            KillStandIns();
        }
    }
}
