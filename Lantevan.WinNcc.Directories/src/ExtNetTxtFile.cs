/*
 * Writes EXTNET.DOC for a node from the records ExtNetBuilder returns for the node's Id, emitting
 * up to two directory lines per record.
 */
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Directories
{
    public class ExtNetTxtFile : AafRecord
    {
        private readonly ExtNetBuilder extReference;

        public ExtNetTxtFile(ExtNetBuilder extReference)
        {
            this.extReference = extReference;
            FileName = string.Format("EXTNET.DOC");
            OrderAAF = OrderDirectoriesFiles.ExtnetDoc;
        }

        public override DictionaryType DictionaryType
        {
            get { return DictionaryType.ExtNet; }
        }

        public override void Generate(NetworkNode node)
        {
            var records = extReference.FillExtNet(node.Id);

            // A record with both addresses yields its IP line, then its SMTP line; a record with
            // neither address yields nothing.
            foreach (var record in records)
            {
                if (!string.IsNullOrEmpty(record.IPAdress))
                {
                    Write(record.DirectoryRecordIP);
                }
                if (!string.IsNullOrEmpty(record.SMTPAdress))
                {
                    Write(record.DirectoryRecordSMTP);
                }
            }
        }
    }
}
