/*
 * Keeps an index of import operations and resolves references to them (inner network identifiers,
 * collective type numbers, network addresses, database object ids) into operation ids. When no
 * indexed operation matches, it falls back to a snapshot of the current database state. On a
 * database hit, a Retrieve operation wrapping the object's database Id is created, indexed and
 * reused on later lookups through the ObjectId index. The constructor must run first because it
 * builds the snapshot and the network list that almost every method reads. Add indexes Create
 * operations and applies Update and Delete operations to existing entries and, for deletes and
 * user collective changes, to the snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Lantevan.WinNcc.Communication.Server.NetworkImportManager.DbStateChache;
using Lantevan.WinNcc.Communication.Server.NetworkImportManager.IndexedCollection;
using Lantevan.WinNcc.Communication.Server.Properties;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager
{
	/// <summary>
	/// Lookups follow one order throughout: indexed entries first, then dbCache, and a database hit
	/// is turned into a Retrieve operation kept in the index. Repeated lookups of one database
	/// object then return the same operation id.
	/// </summary>
	public class ImportOperationCache : IImportOperationCache
	{
		/// <summary>
		/// Sixteen hex digits; GetNetworkNodeByNetworkAddress also accepts the twelve-digit form
		/// below and skips the first four characters of this longer one.
		/// </summary>
		private const string NetworkAddressBigRegex = "(^[0-9A-Fa-f]{16}$)";

		private const string NetworkAddressShortRegex = "(^[0-9A-Fa-f]{12}$)";

		/// <summary>
		/// Eight hex digits, the textual form of inner network identifiers and collective type
		/// numbers that are parsed into int hashes.
		/// </summary>
		private const string ObjectIdentifierRegex = "(^[0-9A-Fa-f]{8}$)";

		/// <summary>
		/// Retrieve operations for applied tasks, keyed by task number and created lazily by
		/// GetAppliedTaskOperationId. They are kept outside the indexed cache, so
		/// GetLinkOperationObjects searches them separately.
		/// </summary>
		private readonly Dictionary<int, IOperation> appliedTaskOperations;

		/// <summary>
		/// Entries can be found by the four indexed property names listed in the constructor; other
		/// lookups scan. After an indexed property of a stored entry changes, UpdateIndexValue must
		/// be called with the old value, as AddDeleteOperation and UpdateUserOperation do.
		/// </summary>
		private readonly IIndexedCollection<ImportOperationCacheData> cache;

		/// <summary>
		/// Snapshot of the database built in InitNetworks for the trusted network. This object owns
		/// it and releases it in Dispose.
		/// </summary>
		private ICurrentDbStateCache dbCache;

		/// <summary>
		/// Copy of the set passed to SetCurrentEndpointIdentifiers; null until that method is
		/// called.
		/// </summary>
		private HashSet<string> endpointIdentifiers;

		/// <summary>
		/// Pairs of a network number and the operation standing for that network. InitNetworks
		/// fills it with the own network first and the trusted network second.
		/// </summary>
		private List<Tuple<int, IOperation>> networkCache;

		/// <summary>
		/// Filled on the first call to GetWorkstationToEndpointSet and returned unchanged by every
		/// later call.
		/// </summary>
		private HashSet<string> workstationToEndpointSet;

		/// <summary>
		/// The repository must not be null. InitNetworks reads trustedNetwork right away, expecting
		/// either a Create operation carrying Number or an operation carrying a database Id.
		/// </summary>
		public ImportOperationCache(IEntityRepository repository, IOperation trustedNetwork)
		{
			if (repository == null)
			{
				throw new ArgumentNullException("repository");
			}
			// These names must match the property names that the FirstOrDefault and
			// UpdateIndexValue calls below use as index keys.
			cache = new IndexedCollection<ImportOperationCacheData>(new string[]
			{
				"InnerNetworkIdentifierHash",
				"NewCollectiveTypeIdentifierHash",
				"OperationId",
				"ObjectId"
			});
			appliedTaskOperations = new Dictionary<int, IOperation>();
			// Sets dbCache, OwnNetwork, OwnNetworkNumber and networkCache, on which the rest of
			// the class depends.
			InitNetworks(trustedNetwork, repository);
		}

		public Network OwnNetwork { get; private set; }

		/// <summary>
		/// Used by GetTrustedNetworkOperationId to tell the trusted network apart from the own
		/// network in networkCache.
		/// </summary>
		public int OwnNetworkNumber { get; private set; }

		/// <summary>
		/// Null operations and operations whose Id is already indexed are ignored, so adding the
		/// same operation twice has no effect. Create operations get a new entry. Update and Delete
		/// operations change the entry whose operation Guid they carry under "Id". Retrieve and
		/// other modes are not stored.
		/// </summary>
		public void Add(IOperation operation)
		{
			if (operation == null || cache.FirstOrDefault("OperationId", operation.Id) != null)
			{
				return;
			}
			switch (operation.OperationMode)
			{
			default:
				return;
			case OperationMode.Create:
				AddToOperationCache(operation);
				return;
			case OperationMode.Update:
				AddUpdateOperation(operation);
				return;
			case OperationMode.Delete:
				AddDeleteOperation(operation);
				return;
			}
		}

		/// <summary>
		/// Only the snapshot holds resources; the indexed operations are left as they are.
		/// </summary>
		public void Dispose()
		{
			if (dbCache != null)
			{
				dbCache.Dispose();
			}
		}

		/// <summary>
		/// Builds a new container on each call from three sources. The first is indexed entries in
		/// Retrieve mode, covering synthesized ones and Create operations converted by
		/// GetNetworkObjectByOperationId. The second is network operations in Retrieve mode: the
		/// own network, plus the trusted network when it was given as Retrieve. The third is every
		/// applied-task operation.
		/// </summary>
		public IOperationContainer GetAllRetrieveOperations()
		{
			OperationContainerBase operationContainerBase = new OperationContainerBase();
			operationContainerBase.AddRange(from item in cache.Where((ImportOperationCacheData item) => item.OperationMode == OperationMode.Retrieve)
				select item.Operation);
			operationContainerBase.AddRange(from item in networkCache.Where((Tuple<int, IOperation> item) => item.Item2.OperationMode == OperationMode.Retrieve)
				select item.Item2);
			operationContainerBase.AddRange(from item in appliedTaskOperations
				select item.Value);
			return operationContainerBase;
		}

		public IDictionary<AppliedTaskNumber, Tuple<bool, int>> GetAppliedTaskData()
		{
			return dbCache.GetAppliedTaskData();
		}

		/// <summary>
		/// A known task number returns its remembered operation. Otherwise dbCache supplies the
		/// database Id, and a nonzero Id yields a new Retrieve operation carrying Id and Code,
		/// which is remembered for next time. A zero Id returns Guid.Empty and caches nothing, so a
		/// later call queries again.
		/// </summary>
		public Guid GetAppliedTaskOperationId(int appliedTaskNumber)
		{
			IOperation operation;
			if (appliedTaskOperations.TryGetValue(appliedTaskNumber, out operation))
			{
				return operation.Id;
			}
			int appliedTaskId = dbCache.GetAppliedTaskId(appliedTaskNumber);
			if (appliedTaskId != 0)
			{
				OperationBase operationBase = new OperationBase(DomainModel.AppliedTask, OperationMode.Retrieve, null);
				operationBase.OperationData.Add("Id", appliedTaskId);
				operationBase.OperationData.Add("Code", appliedTaskNumber);
				operation = operationBase;
				appliedTaskOperations.Add(appliedTaskNumber, operation);
				return operation.Id;
			}
			return Guid.Empty;
		}

		/// <summary>
		/// Returns the stored set itself, which is null before SetCurrentEndpointIdentifiers has
		/// been called.
		/// </summary>
		public HashSet<string> GetCurrentEndpointIdentifiers()
		{
			return endpointIdentifiers;
		}

		/// <summary>
		/// Wraps the Try method, logging a miss and returning Guid.Empty. The ArgumentException for
		/// a malformed identifier is not caught.
		/// </summary>
		public Guid GetEntityObjectByInnerNetworkIdentifier(string innerNetworkIdentifier, DomainModel domainModel)
		{
			Guid entity;
			if (!TryGetEntityObjectByInnerNetworkIdentifier(innerNetworkIdentifier, domainModel, out entity))
			{
				WinNccLogger.WriteError(string.Format("Не удалось найти объект {0} по его внутресетивому идентификатору {1}", domainModel, innerNetworkIdentifier), "Import");
			}
			return entity;
		}

		public IEnumerable<Tuple<string, int>> GetLegacyCollectives()
		{
			return dbCache.GetLegacyCollectives();
		}

		/// <summary>
		/// The eight hex digits are parsed as a two's-complement int, so "0000002A" gives 42 and
		/// "FFFFFFFF" gives -1. An indexed entry with that NewCollectiveTypeIdentifierHash wins,
		/// and only when none exists is the database consulted. An entry whose OperationId is empty
		/// is logged, and Guid.Empty is returned.
		/// </summary>
		public Guid GetLinkableNetworkObjectByCollectiveTypeNumber(string collectiveTypeNumber)
		{
			if (!Regex.IsMatch(collectiveTypeNumber, "(^[0-9A-Fa-f]{8}$)"))
			{
				throw new ArgumentException(string.Format(Resources.CollectiveTypeNumberHasAnInvalidFormat, collectiveTypeNumber));
			}
			int collectiveTypeIdentifierHash = int.Parse(collectiveTypeNumber, System.Globalization.NumberStyles.HexNumber);
			ImportOperationCacheData importOperationCacheData = cache.FirstOrDefault("NewCollectiveTypeIdentifierHash", collectiveTypeIdentifierHash, (ImportOperationCacheData item) => item.NewCollectiveTypeIdentifierHash == collectiveTypeIdentifierHash);
			if (importOperationCacheData == null)
			{
				return GetLinkableNetworkObjectByCollectiveTypeIdentifier(collectiveTypeIdentifierHash);
			}
			if (importOperationCacheData.OperationId == Guid.Empty)
			{
				WinNccLogger.WriteError(string.Format("Не удалось найти пользователя или подразделение по типу коллектива {0}", collectiveTypeNumber), "Import");
			}
			return importOperationCacheData.OperationId;
		}

		/// <summary>
		/// Same as the overload above, except the domain model narrows only the database fallback.
		/// Indexed entries are matched on the hash alone, whatever their type.
		/// </summary>
		public Guid GetLinkableNetworkObjectByCollectiveTypeNumber(string collectiveTypeNumber, DomainModel domainModel)
		{
			if (!Regex.IsMatch(collectiveTypeNumber, "(^[0-9A-Fa-f]{8}$)"))
			{
				throw new ArgumentException(string.Format(Resources.CollectiveTypeNumberHasAnInvalidFormat, collectiveTypeNumber));
			}
			int collectiveTypeIdentifierHash = int.Parse(collectiveTypeNumber, System.Globalization.NumberStyles.HexNumber);
			ImportOperationCacheData importOperationCacheData = cache.FirstOrDefault("NewCollectiveTypeIdentifierHash", collectiveTypeIdentifierHash, (ImportOperationCacheData item) => item.NewCollectiveTypeIdentifierHash == collectiveTypeIdentifierHash);
			if (importOperationCacheData == null)
			{
				return GetLinkableNetworkObjectByCollectiveTypeIdentifier(collectiveTypeIdentifierHash, domainModel);
			}
			if (importOperationCacheData.OperationId == Guid.Empty)
			{
				WinNccLogger.WriteError(string.Format("Не удалось найти пользователя или подразделение по типу коллектива {0}", collectiveTypeNumber), "Import");
			}
			return importOperationCacheData.OperationId;
		}

		/// <summary>
		/// Both ids must resolve, through the index or the applied-task operations, to Retrieve
		/// operations. Their database Ids are then passed to dbCache. Returns null when either id
		/// is unknown or still a Create operation.
		/// </summary>
		public LinkStatus? GetLinkStatus(Guid firstId, Guid secondId)
		{
			Tuple<IOperation, IOperation> linkOperationObjects = GetLinkOperationObjects(firstId, secondId);
			if (linkOperationObjects != null)
			{
				int firstObjectId = GetValueFromOperationData<int>("Id", linkOperationObjects.Item1);
				int secondObjectId = GetValueFromOperationData<int>("Id", linkOperationObjects.Item2);
				return dbCache.GetLinkStatus(firstObjectId, secondObjectId);
			}
			return null;
		}

		/// <summary>
		/// Lazy iterator: dbCache is queried only when enumeration starts. Each end of a link is
		/// mapped to a Retrieve operation, so enumerating adds entries to the index. Pairs where
		/// either end cannot be found are skipped.
		/// </summary>
		public IEnumerable<Tuple<Guid, Guid>> GetLinksToDelete(AssociationType type)
		{
			foreach (LinkDbCacheObject linkDbCacheObject in dbCache.GetLinksToDelete(type))
			{
				Guid firstOperation = GetRetrieveOperationForLinkableNetworkObjectById(linkDbCacheObject.FirstId);
				Guid secondOperation = GetRetrieveOperationForLinkableNetworkObjectById(linkDbCacheObject.SecondId);
				if (firstOperation != Guid.Empty && secondOperation != Guid.Empty)
				{
					yield return new Tuple<Guid, Guid>(firstOperation, secondOperation);
				}
			}
			yield break;
		}

		public Guid GetNetworkByNumber(int networkNumber)
		{
			// networkCache holds the own network first, so if the trusted network has the same
			// number the own network's operation is returned.
			Tuple<int, IOperation> tuple = networkCache.FirstOrDefault((Tuple<int, IOperation> item) => item.Item1 == networkNumber);
			if (tuple == null)
			{
				WinNccLogger.WriteError(string.Format("Не удалось получить сесть с номером {0}", networkNumber), "Import");
				return Guid.Empty;
			}
			return tuple.Item2.Id;
		}

		public Guid GetNetworkByObjectIdentifier(string objectIdentifier)
		{
			// The network number comes from the first four characters of the identifier. A miss is
			// logged here and again inside GetNetworkByNumber.
			int networkNumberFromString = GetNetworkNumberFromString(objectIdentifier);
			Guid networkByNumber = GetNetworkByNumber(networkNumberFromString);
			if (networkByNumber == Guid.Empty)
			{
				WinNccLogger.WriteError(string.Format("Не удалось получить сесть по внутрисетевому идентификатору {0}", objectIdentifier), "Import");
			}
			return networkByNumber;
		}

		/// <summary>
		/// Only objects already in the database have an address here. The entry's inner network
		/// hash is looked up in dbCache with DomainModel.None, and the result must be a node. The
		/// tuple holds network number, number inside network and number on coordinator. Null is
		/// returned when the operation is not indexed or no node is found.
		/// </summary>
		public Tuple<int, int, int> GetNetworkNetworkAddressFromDbCache(Guid operationId)
		{
			ImportOperationCacheData importOperationCacheData = cache.FirstOrDefault("OperationId", operationId);
			if (importOperationCacheData == null)
			{
				WinNccLogger.WriteError(string.Format("Не удалось получить адрес СУ по идентификатору операции {0}. Данная операция не найдена в кэше.", operationId), "Import");
				return null;
			}
			NodeDbCacheObject nodeDbCacheObject = dbCache.GetEntityObjectByInnerNetworkIdentifier(importOperationCacheData.InnerNetworkIdentifierHash, DomainModel.None) as NodeDbCacheObject;
			if (nodeDbCacheObject != null)
			{
				return new Tuple<int, int, int>(nodeDbCacheObject.NetworkNumber, nodeDbCacheObject.NumberInsideNetwork, nodeDbCacheObject.NumberOnCoordinator);
			}
			WinNccLogger.WriteError(string.Format("Не удалось получить сетевой адрес сетевого объекта по hash от внутрисетевого идентификатора {0} из операции {1}.", importOperationCacheData.InnerNetworkIdentifierHash, operationId), "Import");
			return null;
		}

		public Guid GetNetworkNodeByNetworkAddress(string networkAddress)
		{
			if (!Regex.IsMatch(networkAddress, "(^[0-9A-Fa-f]{16}$)") && !Regex.IsMatch(networkAddress, "(^[0-9A-Fa-f]{12}$)"))
			{
				throw new ArgumentException(string.Format(Resources.NetworkAddressHasAnInvalidFormat, networkAddress));
			}
			// A 16-character address skips four characters, so characters 4–7, 8–11 and 12–15 give
			// the three numbers. A 12-character address starts at 0 and reads 0–3, 4–7 and 8–11.
			int startPos = (networkAddress.Length != 16) ? 0 : 4;
			int networkNumber = DosNccFieldParser.ConvertToInteger(networkAddress, startPos, 4, true);
			int numberInsideNet = DosNccFieldParser.ConvertToInteger(networkAddress, startPos + 4, 4, true);
			int numberOnCoordinator = DosNccFieldParser.ConvertToInteger(networkAddress, startPos + 8, 4, true);
			// The three address parts are not indexed, so this scans all entries. Pending Create
			// entries for coordinators and endpoints are found here before the database is asked.
			ImportOperationCacheData importOperationCacheData = cache.FirstOrDefault((ImportOperationCacheData item) => item.NetworkNumber == networkNumber && item.NumberInsideNetwork == numberInsideNet && item.NumberOnCoordinator == numberOnCoordinator);
			if (importOperationCacheData != null)
			{
				return importOperationCacheData.OperationId;
			}
			NodeDbCacheObject networkNodeByNetworkAddress = dbCache.GetNetworkNodeByNetworkAddress(networkAddress);
			if (networkNodeByNetworkAddress != null)
			{
				// A database node found by address gets a Retrieve operation, which is reused if
				// one already exists for its Id.
				return GetRetrieveOperationForNetworkNode(networkNodeByNetworkAddress);
			}
			WinNccLogger.WriteError(string.Format("Не удалось найти сетевой узел по его сетевому адресу {0}", networkAddress), "Import");
			return Guid.Empty;
		}

		public NodeDbCacheObject GetNetworkNodeFromDbCache(string innerNetworkIdentifier)
		{
			// There is no format check here. int.Parse throws FormatException for non-hex text and
			// OverflowException for more than eight digits.
			int innerNetworkIdentifierHash = int.Parse(innerNetworkIdentifier, System.Globalization.NumberStyles.HexNumber);
			LinkableDbCacheObject entityObjectByInnerNetworkIdentifier = dbCache.GetEntityObjectByInnerNetworkIdentifier(innerNetworkIdentifierHash, DomainModel.None);
			// Null when nothing is found or the object found is not a NodeDbCacheObject.
			return entityObjectByInnerNetworkIdentifier as NodeDbCacheObject;
		}

		/// <summary>
		/// Retrieve entries are returned as they are. A Create entry is checked against the
		/// database: network objects and users by inner network hash, divisions by collective type
		/// hash. If the object now exists, the operation is changed in place into a Retrieve of
		/// that database Id. Because the change is in place, every holder of the operation sees it.
		/// In all other cases null is returned.
		/// </summary>
		public IOperation GetNetworkObjectByOperationId(Guid operationId, DomainModel type)
		{
			ImportOperationCacheData importOperationCacheData = cache.FirstOrDefault("OperationId", operationId);
			if (importOperationCacheData == null)
			{
				WinNccLogger.WriteError(string.Format("Не удалось получить сетевой объект {0} по идентификатору операции {1}. Данная операция не найдена в кэше.", type, operationId), "Import");
				return null;
			}
			if (importOperationCacheData.Operation.OperationMode == OperationMode.Retrieve)
			{
				return importOperationCacheData.Operation;
			}
			if (importOperationCacheData.Operation.OperationMode == OperationMode.Create)
			{
				LinkableDbCacheObject linkableDbCacheObject = null;
				// HasFlag is true when all of type's bits lie within NetworkObject, so any single
				// network object kind takes this branch.
				if (DomainModel.NetworkObject.HasFlag(type) || type == DomainModel.User)
				{
					linkableDbCacheObject = dbCache.GetEntityObjectByInnerNetworkIdentifier(importOperationCacheData.InnerNetworkIdentifierHash, type);
				}
				else if (type == DomainModel.Division)
				{
					linkableDbCacheObject = dbCache.GetLinkableNetworkObjectByCollectiveTypeNumber(importOperationCacheData.NewCollectiveTypeIdentifierHash);
				}
				if (linkableDbCacheObject != null)
				{
					// Changing the mode, clearing the data and adding only Id leaves the operation
					// with no trace of its Create data. GetAllRetrieveOperations will then include
					// it.
					importOperationCacheData.Operation.ChangeOperationMode(OperationMode.Retrieve);
					importOperationCacheData.Operation.OperationData.Clear();
					importOperationCacheData.Operation.OperationData.Add("Id", linkableDbCacheObject.Id);
					return importOperationCacheData.Operation;
				}
			}
			return null;
		}

		/// <summary>
		/// Retrieve operations with an Id take their name from the database, and Create operations
		/// take it from their own Name data. Anything else, including a Retrieve without Id, yields
		/// null.
		/// </summary>
		public string GetNetworkObjectName(IOperation operation)
		{
			if (operation == null)
			{
				WinNccLogger.WriteError("Операция не задана.", "Import");
				return null;
			}
			if (operation.OperationMode == OperationMode.Retrieve && operation.OperationData.Contains("Id"))
			{
				int objectId = GetValueFromOperationData<int>("Id", operation);
				return dbCache.GetNetworkObjectName(objectId, operation.ObjectType);
			}
			if (operation.OperationMode == OperationMode.Create && operation.OperationData.Contains("Name"))
			{
				return GetValueFromOperationData<string>("Name", operation);
			}
			return null;
		}

		/// <summary>
		/// Lazy iterator that tries each database object id as a network node first and then as a
		/// linkable object. Ids that neither resolves are skipped without logging. As with
		/// GetLinksToDelete, enumeration adds Retrieve entries to the index.
		/// </summary>
		public IEnumerable<Guid> GetNetworkObjectsToDelete(DomainModel type)
		{
			foreach (int objectId in dbCache.GetNetworkObjectsToDelete(type))
			{
				Guid operationId = GetRetrieveOperationForNetworkNodeById(objectId);
				if (operationId != Guid.Empty)
				{
					yield return operationId;
				}
				else
				{
					operationId = GetRetrieveOperationForLinkableNetworkObjectById(objectId);
					if (operationId != Guid.Empty)
					{
						yield return operationId;
					}
				}
			}
			yield break;
		}

		/// <summary>
		/// Searches only the indexed cache, not the network list or applied-task operations, and
		/// logs a miss.
		/// </summary>
		public IOperation GetOperationById(Guid id)
		{
			ImportOperationCacheData importOperationCacheData = cache.FirstOrDefault("OperationId", id);
			if (importOperationCacheData != null)
			{
				return importOperationCacheData.Operation;
			}
			WinNccLogger.WriteError(string.Format("Не найдена операция по идентификатору {0} в кэше.", id), "Import");
			return null;
		}

		/// <summary>
		/// The ObjectId index is checked first so that a database node gets a single Retrieve
		/// operation however many lookups reach it.
		/// </summary>
		public Guid GetRetrieveOperationForNetworkNode(NodeDbCacheObject networkNode)
		{
			if (networkNode == null)
			{
				return Guid.Empty;
			}
			Guid operationIdByObjectId = GetOperationIdByObjectId(networkNode.Id);
			if (operationIdByObjectId != Guid.Empty)
			{
				return operationIdByObjectId;
			}
			return CreateRetrieveOperationForNetworkNode(networkNode);
		}

		public List<NodeDbCacheObject> GetTrustedCoordinatorsAndEndpoints()
		{
			return dbCache.GetTrustedCoordinatorsAndEndpoints();
		}

		public Tuple<int, string> GetTrustedNetworkImportVersion()
		{
			return dbCache.GetTrustedNetworkImportVersion();
		}

		/// <summary>
		/// Picks the first network whose number differs from the own network's. It returns
		/// Guid.Empty when both numbers are equal.
		/// </summary>
		public Guid GetTrustedNetworkOperationId()
		{
			Tuple<int, IOperation> tuple = networkCache.FirstOrDefault((Tuple<int, IOperation> item) => item.Item1 != OwnNetworkNumber);
			if (tuple != null)
			{
				return tuple.Item2.Id;
			}
			return Guid.Empty;
		}

		/// <summary>
		/// Database members are added only when the division is a Retrieve operation, using its
		/// database Id. Pending User entries whose "Division" data refers to this division
		/// operation are added in every case. An unknown division operation yields an empty list.
		/// An empty result is logged but still returned.
		/// </summary>
		public IEnumerable<Guid> GetUsersInDivision(Guid divisionOperationId)
		{
			List<Guid> operationIdList = new List<Guid>();
			ImportOperationCacheData cacheData = cache.FirstOrDefault("OperationId", divisionOperationId);
			if (cacheData != null)
			{
				if (cacheData.OperationMode == OperationMode.Retrieve)
				{
					int divisionId = GetValueFromOperationData<int>("Id", cacheData.Operation);
					IEnumerable<LinkableDbCacheObject> usersInDivision = dbCache.GetUsersInDivision(divisionId);
					if (usersInDivision != null && usersInDivision.Any<LinkableDbCacheObject>())
					{
						operationIdList.AddRange(from item in usersInDivision
							select GetRetrieveOperationForLinkableNetworkObject(item));
					}
				}
				operationIdList.AddRange(from item in cache.Where((ImportOperationCacheData item) => item.ObjectType == DomainModel.User && item.Operation.OperationData.Contains("Division") && item.Operation.OperationData.Compare("Division", cacheData.Operation.Id))
					select item.OperationId);
			}
			if (!operationIdList.Any<Guid>())
			{
				WinNccLogger.WriteError(string.Format("Не удалось получить пользователей подразделения по идентификатору операции {0}", divisionOperationId), "Import");
			}
			return operationIdList;
		}

		/// <summary>
		/// Memoized: the argument is used only on the first call, and later calls return the first
		/// result. Each identifier goes through GetNetworkNodeFromDbCache, so a non-hex identifier
		/// throws. Only identifiers whose database node is an Endpoint are kept.
		/// </summary>
		public HashSet<string> GetWorkstationToEndpointSet(HashSet<string> endpointIdentifiers)
		{
			if (workstationToEndpointSet != null)
			{
				return workstationToEndpointSet;
			}
			workstationToEndpointSet = new HashSet<string>();
			foreach (string endpointIdentifier in endpointIdentifiers)
			{
				NodeDbCacheObject networkNodeFromDbCache = GetNetworkNodeFromDbCache(endpointIdentifier);
				if (networkNodeFromDbCache != null && networkNodeFromDbCache.Type == DomainModel.Endpoint)
				{
					workstationToEndpointSet.Add(endpointIdentifier);
				}
			}
			return workstationToEndpointSet;
		}

		/// <summary>
		/// With no gateway coordinator in the database the answer is true; otherwise the stored
		/// inner network identifier is compared with the new one.
		/// </summary>
		public bool HasTrustedGatewayCoordinatorChanged(int newInnerNetworkId)
		{
			bool result = true;
			Coordinator trustedNetworkGatewayCoordinator = dbCache.GetTrustedNetworkGatewayCoordinator();
			if (trustedNetworkGatewayCoordinator != null)
			{
				result = (trustedNetworkGatewayCoordinator.InnerNetworkIdentifier != newInnerNetworkId);
			}
			return result;
		}

		/// <summary>
		/// False unless both ids resolve to Retrieve operations. The database Ids and both object
		/// types are passed on to dbCache.
		/// </summary>
		public bool IsLinkExists(Guid firstId, Guid secondId, AssociationType type)
		{
			Tuple<IOperation, IOperation> linkOperationObjects = GetLinkOperationObjects(firstId, secondId);
			if (linkOperationObjects != null)
			{
				int firstObjectId = GetValueFromOperationData<int>("Id", linkOperationObjects.Item1);
				int secondObjectId = GetValueFromOperationData<int>("Id", linkOperationObjects.Item2);
				return dbCache.IsLinkExists(firstObjectId, secondObjectId, type, linkOperationObjects.Item1.ObjectType, linkOperationObjects.Item2.ObjectType);
			}
			return false;
		}

		/// <summary>
		/// These three checks pass the textual identifier to the snapshot without parsing or
		/// validating it.
		/// </summary>
		public bool IsNetworkNodeUsedAsDnsServer(string innerNetworkIdentifier)
		{
			return dbCache.IsNetworkNodeUsedAsDnsServer(innerNetworkIdentifier);
		}

		public bool IsNetworkNodeUsedAsWinsServer(string innerNetworkIdentifier)
		{
			return dbCache.IsNetworkNodeUsedAsWinsServer(innerNetworkIdentifier);
		}

		public bool IsNetworkNodeUsedInFirewallSettings(string innerNetworkIdentifier)
		{
			return dbCache.IsNetworkNodeUsedInFirewallSettings(innerNetworkIdentifier);
		}

		public void SetCurrentEndpointIdentifiers(HashSet<string> identifiers)
		{
			// Stores a copy, so later changes to the caller's set are not seen here. A null set
			// throws ArgumentNullException from the HashSet constructor.
			endpointIdentifiers = new HashSet<string>(identifiers);
		}

		public bool TryGetEntityObjectByInnerNetworkIdentifier(string innerNetworkIdentifier, DomainModel domainModel, out Guid entity)
		{
			if (!Regex.IsMatch(innerNetworkIdentifier, "(^[0-9A-Fa-f]{8}$)"))
			{
				throw new ArgumentException(string.Format(Resources.InnerNetworkIdentifierHasAnInvalidFormat, innerNetworkIdentifier));
			}
			int innerNetworkIdentifierHash = int.Parse(innerNetworkIdentifier, System.Globalization.NumberStyles.HexNumber);
			// The index on InnerNetworkIdentifierHash is not used; entries are filtered by
			// scanning.
			IEnumerable<ImportOperationCacheData> matchingEntries = cache.Where((ImportOperationCacheData item) => item.InnerNetworkIdentifierHash == innerNetworkIdentifierHash);
			ImportOperationCacheData importOperationCacheData;
			// For a network object type, any indexed network object with the hash matches, so
			// asking for one node kind can return an entry of another node kind. Other types must
			// match exactly.
			if (DomainModel.NetworkObject.HasFlag(domainModel))
			{
				importOperationCacheData = matchingEntries.FirstOrDefault((ImportOperationCacheData item) => DomainModel.NetworkObject.HasFlag(item.ObjectType));
			}
			else
			{
				importOperationCacheData = matchingEntries.FirstOrDefault((ImportOperationCacheData item) => item.ObjectType == domainModel);
			}
			Guid operationId = Guid.Empty;
			if (importOperationCacheData == null)
			{
				// The database fallback covers only network object types, which go to nodes, and
				// User. Any other type, such as Division, returns false without a database lookup.
				if (DomainModel.NetworkObject.HasFlag(domainModel))
				{
					operationId = GetNetworkNodeByInnerNetworkIdentifier(innerNetworkIdentifierHash);
				}
				if (domainModel == DomainModel.User)
				{
					operationId = GetUserByInnerNetworkIdentifier(innerNetworkIdentifierHash);
				}
			}
			else
			{
				operationId = importOperationCacheData.OperationId;
			}
			entity = operationId;
			return operationId != Guid.Empty;
		}

		private void AddDeleteOperation(IOperation operation)
		{
			if (!DomainModel.None.HasFlag(operation.ObjectType) && !operation.OperationData.Contains("Id"))
			{
				return;
			}
			// A delete carries the Guid of the target operation under "Id", not a database Id.
			Guid targetOperationId = GetValueFromOperationData<Guid>("Id", operation);
			ImportOperationCacheData importOperationCacheData = cache.FirstOrDefault("OperationId", targetOperationId);
			if (importOperationCacheData != null)
			{
				// The old hash is captured before ResetAllProperties because UpdateIndexValue
				// needs the key the entry was filed under. The entry stays in the cache after the
				// reset.
				int newCollectiveTypeIdentifierHash = importOperationCacheData.NewCollectiveTypeIdentifierHash;
				dbCache.RemoveNetworkObject(importOperationCacheData.ObjectId, importOperationCacheData.ObjectType);
				importOperationCacheData.ResetAllProperties();
				cache.UpdateIndexValue("NewCollectiveTypeIdentifierHash", newCollectiveTypeIdentifierHash);
			}
		}

		/// <summary>
		/// A Create operation for a workstation or endpoint reads its coordinator's entry by
		/// operation Guid. The coordinator's Create must therefore be added before its endpoints,
		/// or the borrowed network number and number inside network stay unset. The entry is fully
		/// populated before cache.Add so that it is indexed with its final values.
		/// </summary>
		private void AddToOperationCache(IOperation operation)
		{
			ImportOperationCacheData importOperationCacheData = new ImportOperationCacheData(operation);
			SetInnerNetworkIdentifier(operation, importOperationCacheData);
			SetCollectiveTypeIdentifier(operation, importOperationCacheData);
			SetNumberInsideNetwork(operation, importOperationCacheData);
			cache.Add(importOperationCacheData);
		}

		/// <summary>
		/// Only two kinds of update touch the cache: a user's collective type change and a
		/// workstation or endpoint address change. Other updates are ignored.
		/// </summary>
		private void AddUpdateOperation(IOperation operation)
		{
			if (operation.ObjectType == DomainModel.User && operation.OperationData.Contains("CollectiveTypeIdentifier"))
			{
				UpdateUserOperation(operation);
			}
			if (operation.IsWorkstationOrEndpointType())
			{
				UpdateNetworkAddressForOperation(operation);
			}
		}

		private IOperation CreateRetrieveOperation(DomainModel domainModel, OperationDataContainer operationDataContainer)
		{
			OperationBase operationBase = new OperationBase(domainModel, OperationMode.Retrieve, null);
			// Replaces the empty data container that the OperationBase constructor created.
			operationBase.OperationData = operationDataContainer;
			return operationBase;
		}

		private IOperation CreateRetrieveOperationByObjectId(DomainModel domainModel, int objectId)
		{
			OperationDataContainer operationDataContainer = new OperationDataContainer();
			operationDataContainer.Add("Id", objectId);
			return CreateRetrieveOperation(domainModel, operationDataContainer);
		}

		private Guid CreateRetrieveOperationForLinkableNetworkObject(LinkableDbCacheObject linkableNetworkObject)
		{
			if (linkableNetworkObject == null)
			{
				return Guid.Empty;
			}
			// ObjectId is set so that GetOperationIdByObjectId returns this entry on later lookups
			// instead of creating another one.
			ImportOperationCacheData importOperationCacheData = new ImportOperationCacheData(CreateRetrieveOperationByObjectId(linkableNetworkObject.Type, linkableNetworkObject.Id))
			{
				ObjectId = linkableNetworkObject.Id,
				NetworkNumber = linkableNetworkObject.NetworkNumber,
				СurrentCollectiveTypeIdentifier = linkableNetworkObject.CollectiveTypeIdentifier,
				InnerNetworkIdentifier = linkableNetworkObject.InnerNetworkIdentifier
			};
			cache.Add(importOperationCacheData);
			return importOperationCacheData.Operation.Id;
		}

		private Guid CreateRetrieveOperationForNetworkNode(NodeDbCacheObject networkNode)
		{
			if (networkNode == null)
			{
				return Guid.Empty;
			}
			ImportOperationCacheData importOperationCacheData = new ImportOperationCacheData(CreateRetrieveOperationByObjectId(networkNode.Type, networkNode.Id))
			{
				ObjectId = networkNode.Id,
				NetworkNumber = networkNode.NetworkNumber,
				InnerNetworkIdentifier = networkNode.InnerNetworkIdentifier,
				NumberInsideNetwork = networkNode.NumberInsideNetwork,
				NumberOnCoordinator = networkNode.NumberOnCoordinator
			};
			cache.Add(importOperationCacheData);
			return importOperationCacheData.Operation.Id;
		}

		/// <summary>
		/// Both overloads return the Retrieve operation for the database object with this
		/// collective type hash; the second also filters by domain model. A database miss gives
		/// Guid.Empty without logging.
		/// </summary>
		private Guid GetLinkableNetworkObjectByCollectiveTypeIdentifier(int collectiveTypeNumberHash)
		{
			LinkableDbCacheObject linkableNetworkObjectByCollectiveTypeNumber = dbCache.GetLinkableNetworkObjectByCollectiveTypeNumber(collectiveTypeNumberHash);
			if (linkableNetworkObjectByCollectiveTypeNumber != null)
			{
				return GetRetrieveOperationForLinkableNetworkObject(linkableNetworkObjectByCollectiveTypeNumber);
			}
			return Guid.Empty;
		}

		private Guid GetLinkableNetworkObjectByCollectiveTypeIdentifier(int collectiveTypeNumberHash, DomainModel domainModel)
		{
			LinkableDbCacheObject linkableNetworkObjectByCollectiveTypeNumber = dbCache.GetLinkableNetworkObjectByCollectiveTypeNumber(collectiveTypeNumberHash, domainModel);
			if (linkableNetworkObjectByCollectiveTypeNumber != null)
			{
				return GetRetrieveOperationForLinkableNetworkObject(linkableNetworkObjectByCollectiveTypeNumber);
			}
			return Guid.Empty;
		}

		/// <summary>
		/// Each id is looked up in the index first and then, by linear scan, among the applied-task
		/// operations. Both resolved operations must be in Retrieve mode, because callers read
		/// their database "Id".
		/// </summary>
		private Tuple<IOperation, IOperation> GetLinkOperationObjects(Guid firstId, Guid secondId)
		{
			ImportOperationCacheData firstCacheData = cache.FirstOrDefault("OperationId", firstId);
			ImportOperationCacheData secondCacheData = cache.FirstOrDefault("OperationId", secondId);
			IOperation firstOperation;
			if (firstCacheData == null)
			{
				firstOperation = appliedTaskOperations.FirstOrDefault((KeyValuePair<int, IOperation> item) => item.Value.Id == firstId).Value;
			}
			else
			{
				firstOperation = firstCacheData.Operation;
			}
			IOperation secondOperation;
			if (secondCacheData == null)
			{
				secondOperation = appliedTaskOperations.FirstOrDefault((KeyValuePair<int, IOperation> item) => item.Value.Id == secondId).Value;
			}
			else
			{
				secondOperation = secondCacheData.Operation;
			}
			if (firstOperation != null && secondOperation != null && firstOperation.OperationMode == OperationMode.Retrieve && secondOperation.OperationMode == OperationMode.Retrieve)
			{
				return new Tuple<IOperation, IOperation>(firstOperation, secondOperation);
			}
			return null;
		}

		private Guid GetNetworkNodeByInnerNetworkIdentifier(int innerNetworkIdentifierHash)
		{
			Guid result = Guid.Empty;
			// DomainModel.None is passed so that any kind of object is found; only node results
			// are turned into operations.
			LinkableDbCacheObject entityObjectByInnerNetworkIdentifier = dbCache.GetEntityObjectByInnerNetworkIdentifier(innerNetworkIdentifierHash, DomainModel.None);
			if (entityObjectByInnerNetworkIdentifier != null && entityObjectByInnerNetworkIdentifier is NodeDbCacheObject)
			{
				result = GetRetrieveOperationForNetworkNode((NodeDbCacheObject)entityObjectByInnerNetworkIdentifier);
			}
			return result;
		}

		/// <summary>
		/// Resolution order: the number of the network whose operation Guid is in "Network"; then
		/// "Number" if present, which overrides the first value and is how network operations carry
		/// their own number; then, if still zero for a Retrieve, the number stored in its entry.
		/// Zero means unknown. For example, an endpoint Create whose "Network" is the trusted
		/// network's Guid gets the trusted network number.
		/// </summary>
		private int GetNetworkNumber(IOperation operation)
		{
			int networkNumber = 0;
			if (operation.OperationData.Contains("Network"))
			{
				Tuple<int, IOperation> tuple = networkCache.FirstOrDefault((Tuple<int, IOperation> item) => item.Item2.Id == GetValueFromOperationData<Guid>("Network", operation));
				if (tuple != null)
				{
					networkNumber = tuple.Item1;
				}
			}
			if (operation.OperationData.Contains("Number"))
			{
				networkNumber = GetValueFromOperationData<int>("Number", operation);
			}
			if (networkNumber == 0 && operation.OperationMode == OperationMode.Retrieve)
			{
				ImportOperationCacheData importOperationCacheData = cache.FirstOrDefault("OperationId", operation.Id);
				if (importOperationCacheData != null)
				{
					networkNumber = importOperationCacheData.NetworkNumber;
				}
			}
			return networkNumber;
		}

		/// <summary>
		/// The network number is read from the first four characters of the identifier.
		/// </summary>
		private int GetNetworkNumberFromString(string objectIdentity)
		{
			return DosNccFieldParser.ConvertToInteger(objectIdentity, 0, 4, true);
		}

		private Guid GetOperationIdByObjectId(int objectId)
		{
			ImportOperationCacheData importOperationCacheData = cache.FirstOrDefault("ObjectId", objectId);
			if (importOperationCacheData != null)
			{
				return importOperationCacheData.OperationId;
			}
			return Guid.Empty;
		}

		private Guid GetRetrieveOperationForLinkableNetworkObject(LinkableDbCacheObject linkableNetworkObject)
		{
			if (linkableNetworkObject == null)
			{
				return Guid.Empty;
			}
			Guid operationIdByObjectId = GetOperationIdByObjectId(linkableNetworkObject.Id);
			if (operationIdByObjectId != Guid.Empty)
			{
				return operationIdByObjectId;
			}
			return CreateRetrieveOperationForLinkableNetworkObject(linkableNetworkObject);
		}

		private Guid GetRetrieveOperationForLinkableNetworkObjectById(int linkableNetworkObjectId)
		{
			Guid operationIdByObjectId = GetOperationIdByObjectId(linkableNetworkObjectId);
			if (operationIdByObjectId != Guid.Empty)
			{
				return operationIdByObjectId;
			}
			LinkableDbCacheObject linkableNetworkObjectById = dbCache.GetLinkableNetworkObjectById(linkableNetworkObjectId);
			if (linkableNetworkObjectById != null)
			{
				return CreateRetrieveOperationForLinkableNetworkObject(linkableNetworkObjectById);
			}
			return Guid.Empty;
		}

		private Guid GetRetrieveOperationForNetworkNodeById(int networkNodeId)
		{
			Guid operationIdByObjectId = GetOperationIdByObjectId(networkNodeId);
			if (operationIdByObjectId != Guid.Empty)
			{
				return operationIdByObjectId;
			}
			NodeDbCacheObject networkObjectById = dbCache.GetNetworkObjectById(networkNodeId);
			if (networkObjectById != null)
			{
				return CreateRetrieveOperationForNetworkNode(networkObjectById);
			}
			return Guid.Empty;
		}

		private Guid GetUserByInnerNetworkIdentifier(int innerNetworkIdentifierHash)
		{
			LinkableDbCacheObject entityObjectByInnerNetworkIdentifier = dbCache.GetEntityObjectByInnerNetworkIdentifier(innerNetworkIdentifierHash, DomainModel.User);
			if (entityObjectByInnerNetworkIdentifier != null)
			{
				return GetRetrieveOperationForLinkableNetworkObject(entityObjectByInnerNetworkIdentifier);
			}
			return Guid.Empty;
		}

		/// <summary>
		/// The stored object is unboxed with a direct cast, so its type must match T exactly. An
		/// int stored value read as long throws InvalidCastException.
		/// </summary>
		private T GetValueFromOperationData<T>(string parameterName, IOperation operation)
		{
			object value = operation.OperationData.Get(parameterName);
			return (T)value;
		}

		/// <summary>
		/// For a new trusted network, given as a Create operation, the number comes from its data
		/// and networkId stays 0. Otherwise its database Id loads the Network through the
		/// repository. The snapshot is built for that networkId. A synthesized Retrieve operation
		/// for the own network is stored ahead of the trusted network.
		/// </summary>
		private void InitNetworks(IOperation trustedNetwork, IEntityRepository repository)
		{
			networkCache = new List<Tuple<int, IOperation>>();
			int trustedNetworkNumber;
			int networkId = 0;
			if (trustedNetwork.OperationMode == OperationMode.Create)
			{
				trustedNetworkNumber = GetValueFromOperationData<int>("Number", trustedNetwork);
			}
			else
			{
				networkId = GetValueFromOperationData<int>("Id", trustedNetwork);
				trustedNetworkNumber = repository.GetById<Network>(networkId).Number;
			}
			dbCache = new CurrentDbStateCache(repository, networkId);
			Network ownNetwork = dbCache.GetOwnNetwork();
			OwnNetworkNumber = ownNetwork.Number;
			OwnNetwork = ownNetwork;
			OperationDataContainer operationDataContainer = new OperationDataContainer();
			operationDataContainer.Add("Id", ownNetwork.Id);
			IOperation operation = CreateRetrieveOperation(DomainModel.Network, operationDataContainer);
			networkCache.Add(new Tuple<int, IOperation>(OwnNetworkNumber, operation));
			networkCache.Add(new Tuple<int, IOperation>(trustedNetworkNumber, trustedNetwork));
		}

		private void SetCollectiveTypeIdentifier(IOperation operation, ImportOperationCacheData cacheData)
		{
			// Only users and divisions carry a collective type, and the value goes into the
			// entry's current identifier.
			if (operation.OperationData.Contains("CollectiveTypeIdentifier") && (operation.ObjectType == DomainModel.User || operation.ObjectType == DomainModel.Division))
			{
				cacheData.СurrentCollectiveTypeIdentifier = GetValueFromOperationData<int>("CollectiveTypeIdentifier", operation);
			}
		}

		/// <summary>
		/// Sets the inner network identifier and network number. A workstation or endpoint whose
		/// network cannot be resolved takes the number from its coordinator's indexed operation. If
		/// that coordinator is not indexed yet, the number stays 0.
		/// </summary>
		private void SetInnerNetworkIdentifier(IOperation operation, ImportOperationCacheData cacheData)
		{
			if (operation.OperationData.Contains("InnerNetworkIdentifier"))
			{
				cacheData.InnerNetworkIdentifier = GetValueFromOperationData<int>("InnerNetworkIdentifier", operation);
			}
			cacheData.NetworkNumber = GetNetworkNumber(operation);
			if (operation.IsWorkstationOrEndpointType() && cacheData.NetworkNumber == 0 && operation.OperationData.Contains("Coordinator"))
			{
				ImportOperationCacheData importOperationCacheData = cache.FirstOrDefault("OperationId", GetValueFromOperationData<Guid>("Coordinator", operation));
				if (importOperationCacheData != null)
				{
					cacheData.NetworkNumber = GetNetworkNumber(importOperationCacheData.Operation);
				}
			}
		}

		/// <summary>
		/// Coordinators take NumberInsideNetwork from their own data. Workstations and endpoints
		/// take NumberOnCoordinator from their data and the number inside network from their
		/// coordinator's entry, with "CoordinatorNumber" overriding it when present. These numbers
		/// are not indexed, so rewriting them on a stored entry needs no UpdateIndexValue.
		/// </summary>
		private void SetNumberInsideNetwork(IOperation operation, ImportOperationCacheData cacheData)
		{
			if (operation.ObjectType == DomainModel.Coordinator)
			{
				cacheData.NumberInsideNetwork = GetValueFromOperationData<int>("NumberInsideNetwork", operation);
			}
			if (operation.IsWorkstationOrEndpointType())
			{
				cacheData.NumberOnCoordinator = GetValueFromOperationData<int>("NumberOnCoordinator", operation);
				if (operation.OperationData.Contains("Coordinator"))
				{
					ImportOperationCacheData importOperationCacheData = cache.FirstOrDefault("OperationId", GetValueFromOperationData<Guid>("Coordinator", operation));
					if (importOperationCacheData != null)
					{
						cacheData.NumberInsideNetwork = importOperationCacheData.NumberInsideNetwork;
					}
				}
				if (operation.OperationData.Contains("CoordinatorNumber"))
				{
					cacheData.NumberInsideNetwork = GetValueFromOperationData<int>("CoordinatorNumber", operation);
				}
			}
		}

		private void UpdateNetworkAddressForOperation(IOperation operation)
		{
			// The update's "Id" holds the Guid of the operation being updated. The entry is
			// changed only when the update carries a coordinator reference and a new number on
			// coordinator.
			ImportOperationCacheData cacheData = cache.FirstOrDefault("OperationId", GetValueFromOperationData<Guid>("Id", operation));
			if (cacheData != null && (operation.OperationData.Contains("Coordinator") || operation.OperationData.Contains("CoordinatorNumber")) && operation.OperationData.Contains("NumberOnCoordinator"))
			{
				SetNumberInsideNetwork(operation, cacheData);
			}
		}

		private void UpdateUserOperation(IOperation operation)
		{
			ImportOperationCacheData importOperationCacheData = cache.FirstOrDefault("OperationId", GetValueFromOperationData<Guid>("Id", operation));
			if (importOperationCacheData != null)
			{
				// The old hash is kept for reindexing. The new identifier is then written to the
				// snapshot so that database-backed lookups by collective type see the change
				// before it is saved.
				int newCollectiveTypeIdentifierHash = importOperationCacheData.NewCollectiveTypeIdentifierHash;
				importOperationCacheData.NewCollectiveTypeIdentifier = GetValueFromOperationData<int>("CollectiveTypeIdentifier", operation);
				cache.UpdateIndexValue("NewCollectiveTypeIdentifierHash", newCollectiveTypeIdentifierHash);
				dbCache.UpdateNetworkObject(importOperationCacheData.ObjectId, importOperationCacheData.ObjectType, "CollectiveTypeIdentifier", importOperationCacheData.NewCollectiveTypeIdentifier);
			}
		}
	}
}
