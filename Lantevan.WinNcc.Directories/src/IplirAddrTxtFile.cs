/*
 * Writes IPLIRADR.DOC by passing each record that IpLirBuilder returns for the node's Id to Write,
 * keeping the builder's order unchanged.
 */
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Directories
{
    /// <summary>
    /// Generates file "IPLIRADR.DOC" which contains IP addresses of linked and inter-node linked nodes.
    /// </summary>
    public class IplirAddrTxtFile : AafRecord
    {
        private readonly IpLirBuilder builder;

        public IplirAddrTxtFile(IpLirBuilder builder)
        {
            this.builder = builder;
            FileName = "IPLIRADR.DOC";
            OrderAAF = OrderDirectoriesFiles.IpliradrDoc;
        }

        public override DictionaryType DictionaryType
        {
            get { return DictionaryType.IplirAddr; }
        }

        public override void Generate(NetworkNode node)
        {
            foreach (var record in builder.GetRecords(node.Id))
            {
                Write(record);
            }
        }
    }
}
