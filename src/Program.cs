/*
 * Logs startup, then returns at once when SysParas.CheckMiddlewareStart reports true. Otherwise it
 * runs MainForm only when SingleInstance.CreateMutex succeeds, and only logs when it fails.
 * MainForm gets true when the first argument is exactly "-i".
 */
using System;
using System.Windows.Forms;
using ZenneVio.KidCool.Utils;
namespace ZenneVio.KidCool.MiddleWare
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Trace.Information("Middleware start");

            if (SysParas.CheckMiddlewareStart())
            {
                return;
            }


            if (SingleInstance.CreateMutex())
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);         
                Trace.Information("Middleware CreateMutex");

                // Only args[0] is checked, and the match is case-sensitive, so "-I" or a later
                // "-i" both give false.
                if(args.Length>0 && args[0]=="-i")
                    Application.Run(new MainForm(true));
                else
                    Application.Run(new MainForm(false));
                // Application.Run returns only when the main form closes, so the mutex is held for
                // the whole message loop.
                SingleInstance.ReleaseMutex();
            }
            else
            {
                Trace.Information("Middleware HandleRunningInstance");
            }
        }   
    }
}
