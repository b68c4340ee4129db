using System.Threading;

namespace ZenneVio.KidCool.Utils
{
    /// <summary>
    /// The named mutex that only the first copy of the program gets.
    /// </summary>
    public static class SingleInstance
    {
        private static Mutex s_mutex;

        public static bool CreateMutex()
        {
            bool createdNew;
            s_mutex = new Mutex(true, "ZenneVio.KidCool.MiddleWare", out createdNew);
            return createdNew;
        }

        public static void ReleaseMutex()
        {
            s_mutex.ReleaseMutex();
        }
    }
}
