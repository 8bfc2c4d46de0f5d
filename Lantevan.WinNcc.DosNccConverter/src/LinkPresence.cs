/*
 * Marks whether a link occurs only in the export data, only in the import data, or in both.
 */
namespace Lantevan.WinNcc.DosNccConverter
{
    public enum LinkPresence
    {
        OnlyInExport,
        OnlyInImport,
        Both
    }
}
