/*
 * Holds the timeout value, 3600, used for bulk copies during conversion.
 */
namespace Lantevan.WinNcc.DosNccConverter
{
    static internal class ConvertionConstants
    {
        public const int BulkCopyTimeout = 3600;
    }
}
