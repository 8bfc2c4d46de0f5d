using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Directories.Data;

namespace Lantevan.WinNcc.Directories
{
	/// <summary>
	/// Loads the network aliases (APS) for many nodes in one stored procedure call and hands them out
	/// per node.
	/// </summary>
	public class ApsBuilder : DictionaryBuilderBase
	{
		private IDictionary<int, List<ApsRecord>> internalCache = new Dictionary<int, List<ApsRecord>>();

		/// <summary>
		/// Repeated calls return the same list; an unknown id throws.
		/// </summary>
		public List<ApsRecord> GetApsRecords(int nodeId)
		{
			return internalCache[nodeId];
		}

		/// <summary>
		/// Every target gets a list before the reader runs, so a node without rows has an empty one.
		/// </summary>
		public void InitializeCommonData(IEnumerable<int> targetNodes)
		{
			internalCache = targetNodes.ToDictionary(i => i, i => new List<ApsRecord>());
			using (var reader = CreateReader("Ncc.usp_FillApsForNetworkNode", targetNodes, "@NetworkNodeIds"))
			{
				var nodeIdOrdinal = reader.GetOrdinal("NodeId");
				var aliasOrdinal = reader.GetOrdinal("Alias");
				var innerNetworkIdOrdinal = reader.GetOrdinal("InnerNetworkIdentifier");
				var networkNumberOrdinal = reader.GetOrdinal("NetworkNumber");
				while (reader.Read())
				{
					internalCache[reader.GetInt32(nodeIdOrdinal)].Add(new ApsRecord
					{
						Alias = reader.GetString(aliasOrdinal),
						InnerNetworkId = reader.GetInt32(innerNetworkIdOrdinal),
						NetworkNumber = reader.GetInt32(networkNumberOrdinal)
					});
				}
			}
		}
	}
}
