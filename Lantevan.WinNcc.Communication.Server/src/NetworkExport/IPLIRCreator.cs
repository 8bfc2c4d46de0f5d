/*
 * Builds a single text file for a trusted network. A stored procedure supplies node ids for the
 * network. IpLirBuilder turns each node into records, and only records whose address belongs to
 * one of those nodes are kept. The remaining records are written as distinct lines, in
 * ExportEncoding, to a memory stream. The stream is returned in one FileContainer, and it is empty
 * when the procedure returns no nodes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Stubs.SqlServer;
using System.IO;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Directories;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Connections;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.NetworkExport
{
    /// <summary>
    /// Создает iplir.adr для переноса.
    /// </summary>
    [NetworkExportAttribute(StringFormat = "", FileName = "IP{0}.TXT", StoredProcedureName = "")]
    public class IpLirCreator : ExportCreator
    {
        private readonly int trustedNetworkId;

        public IpLirCreator(int trustedNetworkId, string storedProcedureName, string stringFormat, string comment)
            : base(storedProcedureName, stringFormat, comment)
        {
            this.trustedNetworkId = trustedNetworkId;
        }

        public override IEnumerable<FileContainer> CreateExportData(string fileName)
        {

            // The stream lives on inside the returned container, so the writer is only flushed;
            // disposing it would close the stream.
            var stream = new MemoryStream();
            var builder = new IpLirBuilder();
            var writer = new StreamWriter(stream, ExportCreator.ExportEncoding);

            var nodesToExport = GetNodesForIpLir();

            // With no nodes, the builder is skipped, but an empty file is still returned.
            if (nodesToExport.Any())
            {
                builder.InitializeCommonData(nodesToExport);
                List<string> inclusionList;
                using (var repository = CreateRepository())
                {
                    // The inclusion list holds the network addresses of the exported nodes, and
                    // the repository is disposed before any records are built.
                    inclusionList = repository.GetNetworkNodesByListOfIds(nodesToExport).Select(node => node.NetworkAddress).ToList();
                }

                // The records of all nodes are deduplicated, filtered to the included addresses
                // and rendered as text, then deduplicated again, because distinct records can
                // render the same line.
                var output = nodesToExport.SelectMany(x => builder.GetRecords(x)).Distinct().Where(record => inclusionList.Contains(record.Address)).Select(rec => rec.GetStringValue()).Distinct();

                foreach (var line in output)
                {
                    writer.WriteLine(line);
                }
            }

            writer.Flush();
            // Flushing pushes the buffered text into the stream, and rewinding lets the consumer
            // read from the start.
            stream.Position = 0;

            var containers = new List<FileContainer>
            {
                new FileContainer(fileName, stream)
            };
            return containers;
        }
        
        private List<int> GetNodesForIpLir()
        {            
            using (var connection = ServiceLocator.Current.Resolve<ConnectionFactory>().Create())
            using (var command = SqlHelper.CreateCommandWithSpecificTimeout(connection, 600))
            {
                connection.Open();

                command.CommandText = "[Export].[usp_GetNodesLinkedWithNodesAtNotNullCollective]";
                command.CommandType = CommandType.StoredProcedure;

                command.Parameters.Add(new SqlParameter("TrustedNetworkId", SqlDbType.Int)).Value = this.trustedNetworkId;

                var nodes = new List<int>();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Each row gives one node id, read from its first column.
                        nodes.Add(reader.GetInt32(0));
                    }
                }

                return nodes;
            }
        }            
    }
}
