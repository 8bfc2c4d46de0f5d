/*
 * Carries the result of a license availability check: an available count, a licensed flag and an
 * unlimited flag, set once through the constructor and read-only from outside.
 */
namespace Lantevan.WinNcc.Contracts.License
{
    public sealed class AvailableLicensesResult
    {
        public AvailableLicensesResult(int availableCount, bool isLicensed, bool isUnlimited)
        {
            AvailableCount = availableCount;
            IsLicensed = isLicensed;
            IsUnlimited = isUnlimited;
        }

        public int AvailableCount { get; private set; }

        public bool IsLicensed { get; private set; }

        public bool IsUnlimited { get; private set; }
    }
}
