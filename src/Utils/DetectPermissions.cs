using System.Security.Principal;

namespace ZenneVio.KidCool.Utils
{
    public static class DetectPermissions
    {
        /// <summary>
        /// True when the user is not an administrator, so an update has to run in normal role.
        /// </summary>
        public static bool GetGuestRole()
        {
            WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            return !principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
