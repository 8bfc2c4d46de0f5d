using System.Collections.Generic;

namespace Lantevan.WinNcc.Directories
{
	/// <summary>
	/// Reads the records of the node name file (NODENAME.DOC) for every node in one stored procedure
	/// call.
	/// </summary>
	public class NodeNameDocFileBuilder : DictionaryBuilderBase
	{
		/// <summary>
		/// Records come in the order the procedure returns them.
		/// </summary>
		public List<NodeNameRecord> GetRecords()
		{
			var result = new List<NodeNameRecord>();
			using (var reader = new Reader("Ncc.usp_FillNodeName"))
			{
				int name = reader.GetOrdinal("Name");
				int nodeType = reader.GetOrdinal("NodeType");
				int networkNumber = reader.GetOrdinal("NetworkNumber");
				int coordinatorNumber = reader.GetOrdinal("CoordinatorNumber");
				int numberOnCoordinator = reader.GetOrdinal("NumberOnCoordinator");
				int innerNetworkIdentifier = reader.GetOrdinal("InnerNetworkIdentifier");
				while (reader.Read())
				{
					result.Add(new NodeNameRecord
					{
						Name = reader.GetString(name),
						NodeType = reader.GetString(nodeType),
						NetworkNumber = reader.GetInt32(networkNumber),
						CoordinatorNumber = reader.GetInt32(coordinatorNumber),
						NumberOnCoordinator = reader.GetInt32(numberOnCoordinator),
						InnerNetworkIdentifier = reader.GetInt32(innerNetworkIdentifier)
					});
				}
			}
			return result;
		}
	}
}
