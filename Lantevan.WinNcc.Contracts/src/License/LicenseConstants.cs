/*
 * Holds shared license values: a near-expiration day count of 7 and an availability resource key
 * name.
 */
namespace Lantevan.WinNcc.Contracts.License
{
    public class LicenseConstants
    {
        public static readonly int LicenseNearExpirationDayCount = 7;

        public static readonly string AvailabilityCaResourceKey = "AvailabilityCA";
    }
}
