/*
 * Loads APC rows for a set of network nodes with one stored-procedure call and keeps them grouped
 * in a list per node. InitializeCommonData seeds an empty list for every target node, then
 * ExecuteCommand reads each row into a left/right record and appends it. FillApcForNetworkNode
 * then returns a node's list.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lantevan.WinNcc.Directories
{
	public class ApcBuilder : DictionaryBuilderBase
	{
		private IDictionary<int, List<ApcRecord>> internalCache = new Dictionary<int, List<ApcRecord>>();

		/// <summary>
		/// Returns the cached list itself without removing it, so repeated calls give the same
		/// instance; an id not passed to the last InitializeCommonData throws KeyNotFoundException.
		/// </summary>
		public List<ApcRecord> FillApcForNetworkNode(int nodeId)
		{
			return internalCache[nodeId];
		}

		public void InitializeCommonData(IEnumerable<int> targetNodes)
		{
			// Replacing the whole cache drops the lists from any earlier load; duplicate ids make
			// ToDictionary throw.
			internalCache = targetNodes.ToDictionary(i => i, i => new List<ApcRecord>());
			using (var reader = CreateReader("Ncc.usp_FillApcForNetworkNode", targetNodes, "@NetworkNodeIds"))
			{
				ExecuteCommand(reader);
			}
		}

		private ApcRecord CreateApc(int collectiveTypeIdentifier1,
		                            int collectiveTypeIdentifier2,
		                            int networkNumber1,
		                            int networkNumber2)
		{
			var apc = new ApcRecord
			          {
			          	IndColIdLeft = collectiveTypeIdentifier1,
			          	IndColIdRight = collectiveTypeIdentifier2,
			          	NetworkIdLeft = networkNumber1,
			          	NetworkIdRight = networkNumber2
			          };
			return apc;
		}

		private void ExecuteCommand(Reader reader)
		{
			var nodeIdOrdinal = reader.GetOrdinal("NodeId");
			var collectiveTypeIdentifier1Ordinal = reader.GetOrdinal("CollectiveTypeIdLeft");
			var collectiveTypeIdentifier2Ordinal = reader.GetOrdinal("CollectiveTypeIdRight");
			var networkNumber1Ordinal = reader.GetOrdinal("NetworkNumberLeft");
			var networkNumber2Ordinal = reader.GetOrdinal("NetworkNumberRight");

			while (reader.Read())
			{
				var nodeId = reader.GetInt32(nodeIdOrdinal);
				var collectiveTypeIdentifier1 = reader.GetInt32(collectiveTypeIdentifier1Ordinal);
				var collectiveTypeIdentifier2 = reader.GetInt32(collectiveTypeIdentifier2Ordinal);
				var networkNumber1 = reader.GetInt32(networkNumber1Ordinal);
				var networkNumber2 = reader.GetInt32(networkNumber2Ordinal);

				var apc = CreateApc(collectiveTypeIdentifier1,
				                    collectiveTypeIdentifier2,
				                    networkNumber1,
				                    networkNumber2);

				// A row for a NodeId outside targetNodes has no list and throws
				// KeyNotFoundException.
				internalCache[nodeId].Add(apc);
			}
		}
	}
}
