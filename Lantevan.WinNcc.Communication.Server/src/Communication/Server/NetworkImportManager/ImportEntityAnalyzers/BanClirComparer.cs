/*
 * Treats two import rows, stored as field-to-value dictionaries, as equal when their Id_App, Id_NO
 * and BankType values all match.
 */
namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportEntityAnalyzers
{
    using System.Collections.Generic;

    internal class BanClirComparer : IEqualityComparer<IDictionary<string, string>>
    {
        public bool Equals(IDictionary<string, string> x, IDictionary<string, string> y)
        {
            return x["Id_App"] == y["Id_App"] && x["Id_NO"] == y["Id_NO"] && x["BankType"] == y["BankType"];
        }

        public int GetHashCode(IDictionary<string, string> obj)
        {
            // XORs the hashes of the same three fields, so rows that are equal under Equals always
            // get the same hash.
            return obj["Id_App"].GetHashCode() ^ obj["Id_NO"].GetHashCode() ^ obj["BankType"].GetHashCode();
        }
    }
}
