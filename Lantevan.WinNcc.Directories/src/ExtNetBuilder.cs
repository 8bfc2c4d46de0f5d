/*
 * Reads external network records for nodes from two stored procedures. InitializeCommonData must
 * run first: it loads into a set the node ids returned by Ncc.usp_ExtNetNodes for the target
 * nodes. FillExtNet then queries Ncc.usp_FillExtNet only for ids found in that set. ExecuteCommand
 * maps each result row through CreateNodeExtNet into an ExtNetDocRecord appended to the returned
 * list.
 */
using System;
using System.Collections.Generic;
using Stubs.SqlServer;
using System.Linq;
using System.Text;
using Lantevan.WinNcc.Contracts;


namespace Lantevan.WinNcc.Directories
{
    public class ExtNetBuilder : DictionaryBuilderBase
    {
        /// <summary>
        /// Holds node ids from InitializeCommonData. The set ignores duplicate ids and is never
        /// cleared, so repeated initialization only adds to it.
        /// </summary>
        private readonly HashSet<int> cache = new HashSet<int>();

        public void InitializeCommonData(IEnumerable<int> targetNodes)
        {
            // The target ids go in under the @NetworkNodeIds parameter. The using block disposes
            // the reader even if reading throws.
            using (var reader = CreateReader("Ncc.usp_ExtNetNodes", targetNodes, "@NetworkNodeIds"))
            {
                var netWorkNodeIdOrdinal = reader.GetOrdinal("NodeId");
                
                while (reader.Read())
                {
                    var nodeId = reader.GetInt32(netWorkNodeIdOrdinal);
                    this.cache.Add(nodeId);
                }
            }
        }

        public List<ExtNetDocRecord> FillExtNet(int nodeId)
        {
            var result = new List<ExtNetDocRecord>();
            // A node absent from the set gets an empty list without a database call. This is the
            // case for every node when InitializeCommonData was not called.
            if (this.cache.Contains(nodeId) == false)
            {
                return result;
            }

            Reader reader = new Reader("Ncc.usp_FillExtNet", new SqlParameter("@nodeId", nodeId));
            // The finally block disposes the reader even when reading a row throws. In that case
            // the exception propagates and the partly filled list is not returned.
            try
            {
                ExecuteCommand(result, reader);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Dispose();
                }
            }
            return result;
        }

        private ExtNetDocRecord CreateNodeExtNet(int nodeId, int networkNumber, string ipAdress, string smtpAdress, int numberOnCoordinator, int coordinatorId)
        {
            var record = new ExtNetDocRecord()
                {
                    Id = nodeId, 
                    NetworkId = networkNumber, 
                    IPAdress = ipAdress, 
                    SMTPAdress = smtpAdress,
                    NumberOnCoordinator = numberOnCoordinator,
                    CoordinatorId = coordinatorId
                };
            return record;
        }

        private void ExecuteCommand(List<ExtNetDocRecord> list, Reader reader)
        {
            // Ordinals are resolved once by column name before the loop, so each row is read by
            // position.
            var nodeIdOrdinal = reader.GetOrdinal("NodeId");
            var networkNumberOrdinal = reader.GetOrdinal("NetworkNumber");
            // The record's IP address field is filled from the MftpAddress column.
            var ipAddressOrdinal = reader.GetOrdinal("MftpAddress");
            var smtpAddressOrdinal = reader.GetOrdinal("SmtpAddress");
            var numberOnCoordinatorOrtinal = reader.GetOrdinal("NumberOnCoordinator");
            var coordinatorIdOrdinal = reader.GetOrdinal("CoordinatorId");
                
            while (reader.Read())
            {
                    
                var nodeId = reader.GetInt32(nodeIdOrdinal);
                var networkNumber = reader.GetInt32(networkNumberOrdinal);
                var ipAddress = reader.GetString(ipAddressOrdinal);
                var smtpAddress = reader.GetString(smtpAddressOrdinal);
                var numberOnCoordinator = reader.GetInt32(numberOnCoordinatorOrtinal);
                var coordinatorId = reader.GetInt32(coordinatorIdOrdinal);

                var record = CreateNodeExtNet(nodeId, networkNumber, ipAddress, smtpAddress, numberOnCoordinator, coordinatorId);
                list.Add(record);
            }
        }
    }
}
