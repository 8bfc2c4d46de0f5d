/*
 * Produces a node's APS text file. Generate names it after the node's inner network identifier in
 * hex and writes, in order, each ApsRecord the shared ApsBuilder gives for the node's Id.
 */
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Directories.Data;
using Lantevan.WinNcc.Directories.DataFormation;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Directories
{
    public class ApsTxtFile : AafRecord
    {
        #region Private fields

        private readonly ApsBuilder apsBuilder;

        #endregion Private fields

        #region Constructors

        public ApsTxtFile(ApsBuilder apsBuilder)
        {
            this.apsBuilder = apsBuilder;
        }

        #endregion Constructors

        #region Public properties

        public override DictionaryType DictionaryType
        {
            get { return DictionaryType.Aps; }
        }

        #endregion Public properties


        #region Public methods

        public override void Generate(NetworkNode node)
        {
            // Example: inner identifier 0x0100 gives "APS0100.TXT".
            FileName = string.Format("APS{0:X4}.TXT", node.InnerNetworkIdentifier);
            // Records are written in the order the builder returns them.
            foreach (ApsRecord record in apsBuilder.GetApsRecords(node.Id))
            {
                Write(record);
            }
        }
        #endregion

    }
}
