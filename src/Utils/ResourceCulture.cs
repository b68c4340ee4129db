using System.Globalization;

namespace ZenneVio.KidCool.Utils
{
    public class ResourceCulture
    {
        /// <summary>
        /// The culture the resources are read in: the user's interface language.
        /// </summary>
        public CultureInfo CI
        {
            get
            {
                return CultureInfo.CurrentUICulture;
            }
        }
    }
}
