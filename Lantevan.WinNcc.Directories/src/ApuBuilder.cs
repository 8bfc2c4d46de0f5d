using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Directories
{
	/// <summary>
	/// Loads the communication objects (APU) for many nodes in one stored procedure call and hands
	/// them out per node.
	/// </summary>
	public class ApuBuilder : DictionaryBuilderBase
	{
		private Dictionary<int, List<ApuRecord>> internalCache = new Dictionary<int, List<ApuRecord>>();

		/// <summary>
		/// Every target node gets an empty list first, so a node with no rows still yields an empty
		/// list; a row for a node outside the targets throws.
		/// </summary>
		public void InitializeCommonData(IEnumerable<int> targetNodes)
		{
			internalCache = targetNodes.ToDictionary(i => i, i => new List<ApuRecord>());
			using (var reader = CreateReader("Ncc.usp_FillApuForNetworkNode", targetNodes, "@NetworkNodeIds"))
			{
				var nodeIdOrdinal = reader.GetOrdinal("NodeId");
				var idOrdinal = reader.GetOrdinal("Id");
				var networkIdOrdinal = reader.GetOrdinal("NetworkNumber");
				var insideNetworkIdOrdinal = reader.GetOrdinal("InnerNetworkIdentifier");
				var collectiveIdOrdinal = reader.GetOrdinal("CollectiveId");
				var indColTypeIdOrdinal = reader.GetOrdinal("CollectiveTypeIdentifier");
				var collectiveNameOrdinal = reader.GetOrdinal("CollectiveName");
				while (reader.Read())
				{
					internalCache[reader.GetInt32(nodeIdOrdinal)].Add(new ApuRecord
					{
						Id = reader.GetInt32(idOrdinal),
						NetworkId = reader.GetInt32(networkIdOrdinal),
						InsideNetworkId = reader.GetInt32(insideNetworkIdOrdinal),
						CollectiveId = reader.GetInt32(collectiveIdOrdinal),
						IndColTypeId = reader.GetInt32(indColTypeIdOrdinal),
						CollectiveName = reader.GetString(collectiveNameOrdinal)
					});
				}
			}
		}

		/// <summary>
		/// Each node can be popped once: the entry is removed, so a second call or an unknown node
		/// throws KeyNotFoundException. Equal records are written once.
		/// </summary>
		public List<ApuRecord> PopRecordsForNode(NetworkNode node)
		{
			var apuRecords = internalCache[node.Id];
			internalCache.Remove(node.Id);
			return apuRecords.Distinct().ToList();
		}
	}
}
