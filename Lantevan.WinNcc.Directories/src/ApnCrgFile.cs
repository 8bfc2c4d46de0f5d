/*
 * Builds a node's CRG listing file. The constructor filters the given directory files down to the
 * dictionary types that the node's kind needs. Generate then writes one ApnCrgRecord per kept file
 * from that file's FileName and GetImito value, and ends with a line for its own name and value.
 * Because it reads those names and values at Generate time, the listed files must already have
 * been generated.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Directories.Data;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Directories
{
    public class ApnCrgFile : AafRecord
    {
        #region Fields

        private readonly List<AafRecord> result;

        #endregion Fields

        #region Constructors

        public ApnCrgFile(IEnumerable<AafRecord> result, NetworkNode node)
        {
            // ToList takes a snapshot now, so files added to the source list later are not listed.
            // In DirectoriesManager this file is constructed before being added, so it never lists
            // itself.
            this.result = result.Where(record => NeedsSignForGivenNodeType(node, record)).ToList();
            OrderAAF = OrderDirectoriesFiles.ApnCrg;
        }

        /// <summary>
        /// Workstation is tested first, then Endpoint. A node of any other type falls through to
        /// the coordinator list.
        /// </summary>
        private static bool NeedsSignForGivenNodeType(NetworkNode node, AafRecord record)
        {
            if (node.IsType<Workstation>())
            {
                return workstationTypes.Contains(record.DictionaryType);
            }
            if (node.IsType<Endpoint>())
            {
                return endpointTypes.Contains(record.DictionaryType);
            }
            return coordinatorTypes.Contains(record.DictionaryType);
        }

        #endregion Constructors

        #region Public properties

        public override DictionaryType DictionaryType
        {
            get { return DictionaryType.ApnCrg; }
        }

        #endregion Public properties


        #region Public methods

        public override void Generate(NetworkNode node)
        {
            FileName = string.Format("APN{0:X4}.CRG", node.InnerNetworkIdentifier);
            foreach (AafRecord currentResult in result)
            {
                // FileName and GetImito are read from files that were generated earlier in the
                // caller's loop.
                Write(new ApnCrgRecord(currentResult.FileName, currentResult.GetImito()));
            }
            // Written after all per-file records, so GetImito is called once they are in place.
            // Example: "APN001F.CRG=0000ABCD", with X8 padding to eight hex digits.
            Write(string.Format("{0}={1:X8}", FileName, GetImito()));
        }
        #endregion

        /// <summary>
        /// The only list containing AlnktxtTxt. Any dictionary type absent from the node's list is
        /// left out of the CRG file.
        /// </summary>
        private static readonly DictionaryType[] coordinatorTypes = new[]
            {
                DictionaryType.Apn,
                DictionaryType.Apu,
                DictionaryType.Apa,
                DictionaryType.DoguTxt,
                DictionaryType.DoguprTxt,
                DictionaryType.InforaTxt,
                DictionaryType.Aps,
                DictionaryType.AlnktxtTxt,
                DictionaryType.Apc,
                DictionaryType.SetobjTxt
            };

        /// <summary>
        /// Same contents as workstationTypes, so the two branches currently select the same files.
        /// </summary>
        private static readonly DictionaryType[] endpointTypes = new[]
            {
                DictionaryType.Apn,
                DictionaryType.Apu,
                DictionaryType.Apa,
                DictionaryType.DoguTxt,
                DictionaryType.DoguprTxt,
                DictionaryType.InforaTxt,
                DictionaryType.Aps,
                DictionaryType.Apc,
                DictionaryType.SetobjTxt
            };

        private static readonly DictionaryType[] workstationTypes = new[]
            {
                DictionaryType.Apn,
                DictionaryType.Apu,
                DictionaryType.Apa,
                DictionaryType.DoguTxt,
                DictionaryType.DoguprTxt,
                DictionaryType.InforaTxt,
                DictionaryType.Aps,
                DictionaryType.Apc,
                DictionaryType.SetobjTxt
            };
    }
}
