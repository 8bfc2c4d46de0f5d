/*
 * Produces a node's APA text file. Generate names the file after the node's inner network
 * identifier and writes, in order, every ApaRecord the shared ApaBuilder returns for the node's
 * Id. The constructor sets the file's OrderAAF slot to ApaTxt.
 */
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Directories.Data;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Directories
{
    /// <summary>
    /// Файл с информацией об абонентах сети
    /// </summary>
    public class ApaTxtFile : AafRecord
    {
        #region Private fields

        private readonly ApaBuilder apaBuilder;

        #endregion Private fields

        #region Constructors

        public ApaTxtFile(ApaBuilder apaBuilder)
        {
            this.apaBuilder = apaBuilder;
            OrderAAF = OrderDirectoriesFiles.ApaTxt;
        }

        #endregion Constructors

        #region Public properties

        public override DictionaryType DictionaryType
        {
            get { return DictionaryType.Apa; }
        }

        #endregion Public properties


        #region Public methods

        public override void Generate(NetworkNode node)
        {
            // Example: inner identifier 0x1F gives "APA001F.TXT". X4 pads to at least four hex
            // digits.
            FileName = string.Format("APA{0:X4}.TXT", node.InnerNetworkIdentifier);
            foreach (ApaRecord apaRecord in apaBuilder.PopNetworkNodeForApa(node.Id))
            {
                Write(apaRecord);
            }
        }

        #endregion
    }
}
