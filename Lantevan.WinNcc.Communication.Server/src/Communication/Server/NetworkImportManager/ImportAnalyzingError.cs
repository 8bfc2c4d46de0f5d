/*
 * Carries one settable text description of an import analysis error.
 */
namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager
{
    public class ImportAnalyzingError
    {
        public string Description { get; set; }
    }
}
