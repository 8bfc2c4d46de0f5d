/*
 * Loads APA rows for a set of network nodes in one stored-procedure call and groups them into
 * per-node lists that callers then take out one node at a time. InitializeCommonData must run
 * first. It seeds an empty list for each target node and streams the rows through ExecuteCommand,
 * which turns each row into a record via CreateApaFromCollective. It then drops the table used to
 * share records. Records that compare equal are looked up in that table, so every node holding the
 * same entry gets one shared instance, and user names are interned for the same sharing.
 * PopNetworkNodeForApa then hands over each node's list and forgets it.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lantevan.WinNcc.Directories
{
	public class ApaBuilder : DictionaryBuilderBase
	{
		/// <summary>
		/// Keyed and valued by the same record, so a lookup with an equal record returns the first
		/// instance built; it is only filled during one InitializeCommonData call.
		/// </summary>
		private Dictionary<ApaRecord, ApaRecord> hash = new Dictionary<ApaRecord, ApaRecord>();
		/// <summary>
		/// Maps a node id to its records; the keys come only from the targetNodes passed to
		/// InitializeCommonData.
		/// </summary>
		private Dictionary<int, List<ApaRecord>> internalCache = new Dictionary<int, List<ApaRecord>>();

			/// <summary>
			/// Replaces the table rather than clearing it, so the old dictionary and the references
			/// it held can be collected.
			/// </summary>
			public void FreeHashMemory()
			{
				hash = new Dictionary<ApaRecord, ApaRecord>();
			}

		public void InitializeCommonData(IEnumerable<int> targetNodes)
		{
			using (var reader = CreateReader("Ncc.usp_FillApaForNetworkNode", targetNodes, "@NetworkNodeIds"))
			{
				// Built after the reader has run the procedure but before any row is read;
				// duplicate ids in targetNodes make ToDictionary throw.
				internalCache = targetNodes.ToDictionary(i => i, i => new List<ApaRecord>());
				ExecuteCommand(reader);
			}
			// Records are only created inside ExecuteCommand, so dropping the table here loses
			// nothing for this load.
			FreeHashMemory();
		}

		public List<ApaRecord> PopNetworkNodeForApa(int nodeId)
		{
			// Throws KeyNotFoundException for an id that was not a target or was already popped,
			// because the entry is removed right after.
			var apaRecords = internalCache[nodeId];
			internalCache.Remove(nodeId);
			return apaRecords;
		}

		private ApaRecord CreateApaFromCollective(int userInnerNetworkId,
		                                          int userNetworkNumber,
		                                          int collectiveTypeIdentifier,
		                                          int nodeInnerNetworkId,
		                                          int nodeNetworkNumber,
		                                          string userName,
		                                          bool isMain,
		                                          bool isOn)
		{
			var apa = new ApaRecord
			          {
			          	UserInnerNetworkIdentifier = (short) userInnerNetworkId,
			          	UserNetworkIdentifier = userNetworkNumber,
			          	CollectiveTypeIdentifier = collectiveTypeIdentifier,
			          	InnerNetworkIdentifier = (short) nodeInnerNetworkId,
			          	NetworkNumber = (short) nodeNetworkNumber,
			          	Name = userName,
			          	SignNetworkGroup = GetTypeSign(isMain, isOn)
			          };
			// For example, two nodes listing the same user with identical fields get the same
			// object in both of their lists.
			if (hash.ContainsKey(apa))
			{
				return hash[apa];
			}
			hash[apa] = apa;
			return apa;
		}

		private void ExecuteCommand(Reader reader)
		{
			var nodeIdOrdinal = reader.GetOrdinal("NodeId");
			var userInnerNetworkIdOrdinal = reader.GetOrdinal("UserInnerNetworkId");
			var userNetworkNumberOrdinal = reader.GetOrdinal("UserNetworkNumber");
			var collectiveTypeIdentifierOrdinal = reader.GetOrdinal("CollectiveTypeIdentifier");
			var nodeInnerNetworkIdOrdinal = reader.GetOrdinal("NodeInnerNetworkId");
			var nodeNetworkNumber = reader.GetOrdinal("NodeNetworkNumber");
			var userName = reader.GetOrdinal("UserName");
			var isMain = reader.GetOrdinal("IsMain");
			var isOn = reader.GetOrdinal("IsOn");
			while (reader.Read())
			{
				var nodeId = reader.GetInt32(nodeIdOrdinal);
				var userInnerNetworkId = reader.GetInt32(userInnerNetworkIdOrdinal);
				var userNetworkNumber = reader.GetInt32(userNetworkNumberOrdinal);
				var collectiveTypeIdentifier = reader.GetInt32(collectiveTypeIdentifierOrdinal);
				var nodeInnerNetworkId = reader.GetInt32(nodeInnerNetworkIdOrdinal);
				var nodeNetworkNumberValue = reader.GetInt32(nodeNetworkNumber);
				var userNameValue = string.Intern(reader.GetString(userName));
				var isMainValue = reader.GetBoolean(isMain);
				var isOnValue = reader.GetBoolean(isOn);

				var apa = CreateApaFromCollective(userInnerNetworkId,
				                                  userNetworkNumber,
				                                  collectiveTypeIdentifier,
				                                  nodeInnerNetworkId,
				                                  nodeNetworkNumberValue,
				                                  userNameValue,
				                                  isMainValue,
				                                  isOnValue);
				// A row whose NodeId was not among targetNodes has no list, so it throws
				// KeyNotFoundException and ends the load.
				internalCache[nodeId].Add(apa);
			}
		}

		/// <summary>
		/// Maps the two flags to one of four signs: main and on gives PrimaryOpened, main only
		/// gives PrimaryClosed, on only gives SecondaryOpened, and neither gives SecondaryClosed.
		/// </summary>
		private CollectiveType GetTypeSign(bool isMain, bool isOn)
		{
			if (isMain)
			{
				if (isOn)
				{
					return CollectiveType.PrimaryOpened;
				}
				return CollectiveType.PrimaryClosed;
			}
			if (isOn)
			{
				return CollectiveType.SecondaryOpened;
			}
			return CollectiveType.SecondaryClosed;
		}
	}
}
