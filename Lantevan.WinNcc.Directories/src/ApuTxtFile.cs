/*
 * Produces a node's APU text file. Generate names it after the node's inner network identifier in
 * hex and writes each ApuRecord that the shared ApuBuilder hands out for the node.
 */
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Directories.Data;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Directories
{
    public class ApuTxtFile : AafRecord
    {
        #region Private fields

        private readonly ApuBuilder apuBuilder;

        #endregion Private fields

        #region Constructors

        public ApuTxtFile(ApuBuilder apuBuilder)
        {
            this.apuBuilder = apuBuilder;
        }

        #endregion Constructors

        #region Public properties

        public override DictionaryType DictionaryType
        {
            get { return DictionaryType.Apu; }
        }

        #endregion Public properties


        #region Public methods

        public override void Generate(NetworkNode node)
        {
            // Example: inner identifier 0x2A gives "APU002A.TXT".
            FileName = string.Format("APU{0:X4}.TXT", node.InnerNetworkIdentifier);
            // Unlike the APA and APS files, the builder receives the whole node, not just its Id.
            foreach (ApuRecord record in apuBuilder.PopRecordsForNode(node))
            {
                Write(record);
            }
        }
        #endregion
    }
}
