using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ZenneVio.KidCool.ImageLib
{
    public class DriveDetectorEventArgs : EventArgs
    {
        /// <summary>
        /// The camera drive's root, ending with the directory separator.
        /// </summary>
        public string Drive;
    }

    public enum RestoreType
    {
        Backup,
        Default
    }

    /// <summary>
    /// Watches the list of drives and raises DevicePlugin on the UI thread when a camera drive appears.
    /// A camera already there when it is created is not reported.
    /// </summary>
    public class DigitalCameraDevice
    {
        public delegate void DeviceEventHandler(object sender, DriveDetectorEventArgs e);
        public event DeviceEventHandler DevicePlugin;

        private static DigitalCameraDevice s_instance;
        private List<string> m_drives;
        private readonly Timer m_timer = new Timer();

        public static DigitalCameraDevice Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new DigitalCameraDevice();
                }
                return s_instance;
            }
        }

        public DigitalCameraDevice()
        {
            m_drives = Common.GetImportDrives();
            m_timer.Interval = 1000;
            m_timer.Tick += new EventHandler(m_timer_Tick);
            m_timer.Start();
        }

        private void m_timer_Tick(object sender, EventArgs e)
        {
            List<string> drives = Common.GetImportDrives();
            foreach (string drive in drives)
            {
                if (!m_drives.Contains(drive) && DevicePlugin != null)
                {
                    DriveDetectorEventArgs args = new DriveDetectorEventArgs();
                    args.Drive = drive;
                    DevicePlugin(this, args);
                }
            }
            m_drives = drives;
        }
    }
}
