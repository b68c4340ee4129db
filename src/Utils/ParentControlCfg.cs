using System;
using System.IO;
using System.Xml;

namespace ZenneVio.KidCool.Utils
{
    public static class ParentControlCfg
    {
        /// <summary>
        /// The parent-control settings file: the one shipped beside the program, until the user's copy
        /// takes its place.
        /// </summary>
        public static string FilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ParentControl.xml");
    }

    public static class PCCfgObject
    {
        public static bool IsAllowAutoUpdate;

        /// <summary>
        /// Reads the settings from ParentControlCfg.FilePath.
        /// </summary>
        public static void GetCfgValues()
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(ParentControlCfg.FilePath);
            IsAllowAutoUpdate = bool.Parse(doc.SelectSingleNode("//AllowAutoUpdate").InnerText);
        }
    }
}
