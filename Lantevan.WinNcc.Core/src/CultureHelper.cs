/*
 * Sets the default culture and default UI culture, which threads without their own culture use, to
 * the same value.
 */
namespace Lantevan.WinNcc.Core
{
    using System.Globalization;
    
    public static class CultureHelper
    {
        public static void SetDefaultCulture(CultureInfo culture)
        {
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
        }
    }
}
