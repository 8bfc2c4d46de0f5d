using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Communication.Server.NetworkImportManager.IndexedCollection;
using Lantevan.WinNcc.Communication.Server.Properties;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.DbStateChache
{
    /// <summary>
    /// Represents a class that contains some of the import data, which was in the database, when the import started.
    /// </summary>
    public class CurrentDbStateCache : ICurrentDbStateCache, IDisposable
    {
        /// <summary>
        /// The import network identifier, which in the database corresponds to the identifier the network becomes the state when creating a backup.
        /// </summary>
        private readonly int trustedNetworkId;

        /// <summary>
        /// The current network number.
        /// </summary>
        private readonly Int32? trustedNetworkNumber;
        /// <summary>
        /// Repository for operating with data.
        /// </summary>
        private readonly IEntityRepository repository;
        /// <summary>
        /// The current network.
        /// </summary>
        private readonly Network ownNetwork;
        /// <summary>
        /// Dictionary for the comparison type of the applied assignments and their identifiers and priority data.
        /// </summary>
        private IDictionary<AppliedTaskNumber, Tuple<bool, Int32>> appliedTaskData;
        /// <summary>
        /// The comparison dictionary for the type the applied tasks and their identifiers.
        /// </summary>
        private IDictionary<Int32, Int32> appliedTaskIds;
        /// <summary>
        /// The current collections of a legacy format.
        /// </summary>
        private IEnumerable<Tuple<string, int>> currentLegacyCollectives;
        /// <summary> The actual collection</summary>
        private readonly IIndexedCollection<LinkableDbCacheObject> indexedLinkableNetworkObjects =
           new IndexedCollection<LinkableDbCacheObject>(new[] { "Id", "InnerNetworkIdentifierHashCode", "CollectiveTypeIdentifierHashCode"});
        /// <summary>
        /// The actual data collection.
        /// </summary>
        private readonly IIndexedCollection<NodeDbCacheObject> indexedNetworkNodes =
           new IndexedCollection<NodeDbCacheObject>(new[] {"Id", "InnerNetworkIdentifierHashCode"});
        /// <summary>
        /// Collection a fact of registration to perform the tasks.
        /// </summary>
        private IDictionary<LinkDbCacheObject, bool> appliedTaskRegistration = new Dictionary<LinkDbCacheObject, bool>();
        /// <summary>
        /// Collection of the existing groups.
        /// </summary>
        private IDictionary<LinkDbCacheObject, bool> collectives = new Dictionary<LinkDbCacheObject, bool>();
        /// <summary>
        /// Collection of the content of the objects wired the network.
        /// </summary>
        private IDictionary<LinkDbCacheObject, LinkStatusDbCacheObject> objectLinks = new Dictionary<LinkDbCacheObject, LinkStatusDbCacheObject>();
        /// <summary>
        /// Collection of user data in divisions.
        /// </summary>
        private IDictionary<Int32, Dictionary<LinkDbCacheObject, bool>> usersInDivision = new Dictionary<Int32, Dictionary<LinkDbCacheObject, bool>>();

        #region constructor
        /// <summary>
        /// Creates a new instance of the class <see cref="CurrentDbStateCache"/>.
        /// </summary>
        /// <param name="repository">Repository for performing operations with data.</param>
        /// <param name="trustedNetworkId">Network state identifier.</param>
        public CurrentDbStateCache(IEntityRepository repository, int trustedNetworkId)
        {
            if (repository == null)
            {
                throw new ArgumentNullException("repository");
            }

            this.repository = repository;
            this.trustedNetworkId = trustedNetworkId;

            Network trustedNetwork = repository.GetById<Network>(trustedNetworkId);
            if (trustedNetwork != null)
            {
                 // If the network is not found, trustedNetworkNumber stays null and
                 // GetTrustedCoordinatorsAndEndpoints returns an empty list.
                 trustedNetworkNumber = trustedNetwork.Number;
            }
            ownNetwork = repository.GetOwnNetwork();

            // The snapshot is loaded once, here. Later database changes are not seen, except by
            // the methods that query the repository directly.
            Initialize();
            InitializationAppliedTasks();
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Releases the allocated resources.
        /// </summary>
        public void Dispose()
        {
            // The repository passed to the constructor is disposed here, so the caller must not
            // use it afterwards.
            if (repository != null)
            {
                repository.Dispose();
            }
        }
        #endregion

        #region ICurrentDbStateCache Members
        /// <summary>
        /// Returns the comparison dictionary for the type the applied tasks and data on their priorities.
        /// </summary>
        /// <returns></returns>
        public IDictionary<AppliedTaskNumber, Tuple<bool, int>> GetAppliedTaskData()
        {
            return appliedTaskData;
        }

        /// <summary>
        /// Returns the identifier of the applied task of the specified type.
        /// </summary>
        /// <param name="appliedTaskNumber">Тip the applied assignment.</param>
        /// <returns></returns>
        public int GetAppliedTaskId(Int32 appliedTaskNumber)
        {
            // 0 is returned when no default applied task has this code.
            if (!appliedTaskIds.ContainsKey(appliedTaskNumber))
            {
                return 0;
            }

            return appliedTaskIds[appliedTaskNumber];
        }

        /// <summary>
        /// Returns the network object with the specified internal identifier network.
        /// </summary>
        /// <param name="innerNetworkIdentifierHash">The hash of the internal network identifier object that is applied.</param>
        /// <param name="domainModel">The type of network object that is applied.</param>
        /// <returns></returns>
        public LinkableDbCacheObject GetEntityObjectByInnerNetworkIdentifier(int innerNetworkIdentifierHash, DomainModel domainModel)
        {
            // HasFlag is true when every bit of domainModel lies within Endpoint | Coordinator.
            // Those types, and a zero value, are looked up among the nodes; everything else among
            // the linkable objects. A found object is marked IsUsed so that
            // GetNetworkObjectsToDelete leaves it out.
            LinkableDbCacheObject networkObject = (DomainModel.Endpoint | DomainModel.Coordinator).HasFlag(domainModel)
                ? indexedNetworkNodes.FirstOrDefault("InnerNetworkIdentifierHashCode", innerNetworkIdentifierHash) 
                : indexedLinkableNetworkObjects.FirstOrDefault("InnerNetworkIdentifierHashCode", innerNetworkIdentifierHash);

            if (networkObject != null)
            {
                networkObject.IsUsed = true;
            }

            return networkObject;
        }

        /// <summary>
        /// Returns the list of the current collections of a legacy format.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Tuple<string, int>> GetLegacyCollectives()
        {
            return currentLegacyCollectives;
        }

        /// <summary>
        /// Returns the network association with the specified identifier type of the collection.
        /// </summary>
        /// <param name="collectiveTypeNumber">Тype of the collection identifier</param>
        /// <returns></returns>
        public LinkableDbCacheObject GetLinkableNetworkObjectByCollectiveTypeNumber(int collectiveTypeNumber)
        {
            LinkableDbCacheObject linkableObject = indexedLinkableNetworkObjects.FirstOrDefault("CollectiveTypeIdentifierHashCode", collectiveTypeNumber);
            if (linkableObject != null)
            {
                linkableObject.IsUsed = true;
            }
            return linkableObject;
        }

        /// <summary>
        /// Returns the network object with the specified type of the identifier collection and the model.
        /// </summary>
        /// <param name="collectiveTypeNumber">The collection identifier.</param>
        /// <param name="domainModel">Description model.</param>
        /// <returns></returns>
        public LinkableDbCacheObject GetLinkableNetworkObjectByCollectiveTypeNumber(int collectiveTypeNumber, DomainModel domainModel)
        {
            // This is a linear scan over the collection, filtering on both hash and type. A match
            // is marked IsUsed.
            LinkableDbCacheObject result = indexedLinkableNetworkObjects.Where(x => x.CollectiveTypeIdentifierHashCode == collectiveTypeNumber).FirstOrDefault(x => x.Type == domainModel);
            if (result != null)
            {
                result.IsUsed = true;
            }

            return result;
        }

        /// <summary>
        /// Returns the network endpoint object with the specified identifier object.
        /// </summary>
        /// <param name="objectId">The object ID</param>
        /// <returns></returns>
        public LinkableDbCacheObject GetLinkableNetworkObjectById(Int32 objectId)
        {
            // Unlike the other lookups, this one does not set IsUsed, so calling it does not keep
            // an object from deletion.
            return indexedLinkableNetworkObjects.FirstOrDefault("Id", objectId);
        }

        /// <summary>
        /// Returns data about the state of the link between the two specified objects.
        /// </summary>
        /// <param name="firstId">The identifier of the first object in the communication.</param>
        /// <param name="secondId">The identifier of the second object in communication.</param>
        /// <returns></returns>
        public LinkStatus? GetLinkStatus(int firstId, int secondId)
        {
            LinkDbCacheObject link = GetLinkableObjectsLink(firstId, secondId);
            return IsLinkableObjectsLinkExists(link) ? objectLinks[link].LinkStatus : null;
        }

        /// <summary>
        /// Returns all links of the specified type to be removed.
        /// </summary>
        /// <param name="type">The type of link.</param>
        /// <returns></returns>
        public IEnumerable<LinkDbCacheObject> GetLinksToDelete(AssociationType type)
        {
            switch (type)
            {
                case AssociationType.UserDivisionRegistration:
                    // Entries from every division are flattened, and only those never matched by
                    // IsContainsUserInDivision are considered.
                    IEnumerable<LinkDbCacheObject> linksToDeleteByUserDivisionRegistration = usersInDivision
                            .SelectMany(x => x.Value)
                            .Where(x => x.Value == false)
                            .Select(x => x.Key);

                    // Only links between objects that are both known and belong to different networks are removed
                    List<LinkDbCacheObject> result = new List<LinkDbCacheObject>();
                    foreach (LinkDbCacheObject linkDbCacheObject in linksToDeleteByUserDivisionRegistration)
                    {
                        LinkableDbCacheObject firstObject = GetLinkableNetworkObjectById(linkDbCacheObject.FirstId);
                        LinkableDbCacheObject secondObject = GetLinkableNetworkObjectById(linkDbCacheObject.SecondId);

                        if (firstObject != null && secondObject != null && firstObject.NetworkNumber != secondObject.NetworkNumber)
                        {
                            result.Add(linkDbCacheObject);
                        }
                    }
                    return result;
                case AssociationType.Collective:
	                // A false value means IsContainsCollective never matched the entry during this
	                // import.
	                return collectives.Where(x => !x.Value).Select(x => x.Key);

                case AssociationType.AppliedTaskRegistration:
                    return appliedTaskRegistration.Where(x => !x.Value).Select(x => x.Key);

                case AssociationType.UserWithUser:
                case AssociationType.NetworkNodeWithNetworkNode:
                    // Only unmatched links in one of these three statuses are listed. Links in any
                    // other status stay even when the import did not mention them.
                    return objectLinks
                        .Where(x => !x.Value.IsUsed && (x.Value.LinkStatus == LinkStatus.Enabled || x.Value.LinkStatus == LinkStatus.DisabledInTrustedNetwork || x.Value.LinkStatus == LinkStatus.EnabledInTrustedNetwork))
                        .Select(x => x.Key);                

                default:
                    throw new ArgumentException(Resources.WrongTypeOfLink);
            }
        }

        /// <summary>
        /// Returns a network node with the specified network address.
        /// </summary>
        /// <param name="networkAddress">Network address.</param>
        /// <returns></returns>
        public NodeDbCacheObject GetNetworkNodeByNetworkAddress(string networkAddress)
        {
            // A 16-character address carries four leading characters that are skipped. Any other
            // length is read from position 0. In both cases three 4-character fields follow:
            // network number, number inside the network, and number on the coordinator. For a
            // 12-character address these sit at 0, 4 and 8; for a 16-character one at 4, 8 and 12.
            int startIndex = networkAddress.Length == 16
                ? 4
                : 0;

            int networkNumber = DosNccFieldParser.ConvertToInteger(networkAddress, startIndex, 4, true);
            int numberInsideNetwork = DosNccFieldParser.ConvertToInteger(networkAddress, startIndex + 4, 4, true);
            int numberOnCoordinator = DosNccFieldParser.ConvertToInteger(networkAddress, startIndex + 8, 4, true);

            // A node matches only when all three parsed numbers agree. This lookup does not set
            // IsUsed.
            return indexedNetworkNodes.FirstOrDefault(x =>
                    x.NumberOnCoordinator == numberOnCoordinator &&
                    x.NumberInsideNetwork == numberInsideNetwork &&
                    x.NetworkNumber == networkNumber);
        }

        /// <summary>
        /// Returns a network object with a specified identifier.
        /// </summary>
        /// <param name="objectId">Object identifier.</param>
        /// <returns></returns>
        public NodeDbCacheObject GetNetworkObjectById(Int32 objectId)
        {
            return indexedNetworkNodes.FirstOrDefault("Id", objectId);
        }

        /// <summary>
        /// Returns the name of the network facility with the specified identifier and the type of the object model.
        /// </summary>
        /// <param name="objectId">Object identifier.</param>
        /// <param name="type">Тип object model</param>
        /// <returns></returns>
        public string GetNetworkObjectName(int objectId, DomainModel type)
        {
            LinkableDbCacheObject networkObject = (DomainModel.Endpoint | DomainModel.Coordinator).HasFlag(type)
                ? indexedNetworkNodes.FirstOrDefault("Id", objectId)
                : indexedLinkableNetworkObjects.FirstOrDefault("Id", objectId);

            return networkObject == null
                ? String.Empty
                : networkObject.Name;
        }

        /// <summary>
        /// Returns the network objects with the specified type of the model to be removed.
        /// </summary>
        /// <param name="type">Тип of the object model</param>
        /// <returns></returns>
        public IEnumerable<int> GetNetworkObjectsToDelete(DomainModel type)
        {
            // Deletion candidates are objects of exactly this type that no lookup has marked
            // IsUsed. Objects of the own network's number are never returned.
            return (DomainModel.Endpoint | DomainModel.Coordinator).HasFlag(type)
                ? indexedNetworkNodes.Where(x => x.IsUsed == false && x.Type == type && x.NetworkNumber != ownNetwork.Number).Select(x => x.Id)
                : indexedLinkableNetworkObjects.Where(x => x.IsUsed == false && x.Type == type && x.NetworkNumber != ownNetwork.Number).Select(x => x.Id);
        }

        /// <summary>
        /// Returns the current network.
        /// </summary>
        /// <returns></returns>
        public Network GetOwnNetwork()
        {
            return ownNetwork;
        }

        /// <summary>
        /// Возвращает the list of trusted coordinators and endpoints.
        /// </summary>
        public List<NodeDbCacheObject> GetTrustedCoordinatorsAndEndpoints()
        {
            if (!trustedNetworkNumber.HasValue)
            {
                return new List<NodeDbCacheObject>(0);
            }

            // Coordinators must match exactly, while endpoints match any type that contains the
            // Endpoint bit.
            return indexedNetworkNodes
                .Where(x => x.NetworkNumber == trustedNetworkNumber.Value)
                .Where(x => x.Type == DomainModel.Coordinator || (x.Type & DomainModel.Endpoint) == DomainModel.Endpoint).ToList();
        }

        /// <summary>
        /// Returns the coordinator trusted for the import network, which is attached to the gateway.
        /// </summary>
        /// <returns></returns>
        public Coordinator GetTrustedNetworkGatewayCoordinator()
        {
            Coordinator trustedNetworkGatewayCoordinator = null;
            // 0 is treated as "no trusted network", and null is returned without a query.
            if (trustedNetworkId != 0)
            {
                Network network = repository.GetById<Network>(trustedNetworkId);
                if (network != null && network.TrustedGateCoordinator != null)
                {
                    trustedNetworkGatewayCoordinator = network.TrustedGateCoordinator;
                }
            }

            return trustedNetworkGatewayCoordinator;
        }

        /// <summary>
        /// Returns the version of the import program, as well as the name of the trusted network.
        /// </summary>
        /// <returns></returns>
        public Tuple<int, string> GetTrustedNetworkImportVersion()
        {
            // Null is returned when the identifier is 0 or the network is not found.
            if (trustedNetworkId != 0)
            {
                Network trustedNetwork = repository.GetById<Network>(trustedNetworkId);
                if (trustedNetwork != null)
                {
                    return new Tuple<Int32, String>(trustedNetwork.MaxVer, trustedNetwork.SoftwareType);
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the list of users with the specified identifier division.
        /// </summary>
        /// <param name="divisionId">Division ID</param>
        /// <returns></returns>
        public IEnumerable<LinkableDbCacheObject> GetUsersInDivision(Int32 divisionId)
        {
            if (!usersInDivision.ContainsKey(divisionId))
            {
                return new List<LinkableDbCacheObject>();
            }

            // Each registration is mapped to its second identifier. An identifier missing from the
            // index yields a null element.
            return usersInDivision[divisionId].Select(x => indexedLinkableNetworkObjects.FirstOrDefault("Id", x.Key.SecondId)).ToList();
        }

        /// <summary>
        /// Returns the information about whether there is a communication line between the objects.
        /// </summary>
        /// <param name="firstId">The identifier of the first object in the communication.</param>
        /// <param name="secondId">The identifier of the second object in communication.</param>
        /// <param name="type">Тип districts.</param>
        /// <param name="firstType">Тип first object.</param>
        /// <param name="secondType">The type of the second object.</param>
        /// <returns></returns>
        public bool IsLinkExists(int firstId, int secondId, AssociationType type, DomainModel firstType, DomainModel secondType)
        {
            switch (type)
            {
                case AssociationType.UserDivisionRegistration:
                    return UserDivisionRegistrationExists(firstId, secondId, firstType, secondType);

                case AssociationType.Collective:
                    return CollectiveLinkExists(firstId, secondId, firstType, secondType);

                case AssociationType.AppliedTaskRegistration:
                    return AppliedTaskRegistrationExists(firstId, secondId, firstType, secondType);

                case AssociationType.NetworkNodeWithNetworkNode:
                case AssociationType.UserWithUser:
                    return IsLinkableObjectsLinkExists(GetLinkableObjectsLink(firstId, secondId));
                default:
                   // The link is logged before the exception so the unexpected type pair is
                   // recorded.
                   WinNccLogger.WriteWarning(GetWarningMessageForLink(firstId, secondId, type, firstType, secondType), "Import"); 
                    throw new ArgumentException(Resources.WrongTypeOfLink);
            }
        }

        /// <summary>
        /// Returns the information about whether it is first used the network node as the DNS server.
        /// </summary>
        /// <param name="innerNetworkIdentifier">The internal identifier of the network node.</param>
        /// <returns></returns>
        public bool IsNetworkNodeUsedAsDnsServer(String innerNetworkIdentifier)
        {
            NetworkNode networkNode = GetNetworkNodeByInnerNetworkIdentifier(innerNetworkIdentifier);
            return repository.IsNodesWithDnsServerExists(networkNode.Id);
        }
        
        /// <summary>
        /// Returns the information about whether it is first used the network node as the WINS server.
        /// </summary>
        /// <param name="innerNetworkIdentifier">The internal identifier of the network node.</param>
        /// <returns></returns>
        public bool IsNetworkNodeUsedAsWinsServer(String innerNetworkIdentifier)
        {
            NetworkNode networkNode = GetNetworkNodeByInnerNetworkIdentifier(innerNetworkIdentifier);
            return repository.IsNodesWithWinsServerExists(networkNode.Id);
        }

        /// <summary>
        /// Возвращает признак того, что коммутатор с указанным внутренним сетевым идентификатором используется в правилах межсетевого экрана.
        /// </summary>
        /// <param name="innerNetworkIdentifier">Внутренний сетевой идентификатор коммутатора.</param>
        public bool IsNetworkNodeUsedInFirewallSettings(String innerNetworkIdentifier)
        {
            NetworkNode networkNode = GetNetworkNodeByInnerNetworkIdentifier(innerNetworkIdentifier);
            return repository.GetIdOfNetworkNodesWichUseNodeInFirewallSettings(networkNode.Id).Any();
        }

        /// <summary>
        /// Removes the specified network object.
        /// </summary>
        /// <param name="objectId">The identifier of a network object.</param>
        /// <param name="objectType">Тип of a network object.</param>
        public void RemoveNetworkObject(int objectId, DomainModel objectType)
        {
            if ((DomainModel.Endpoint | DomainModel.Coordinator).HasFlag(objectType))
            {
                NodeDbCacheObject node = indexedNetworkNodes.FirstOrDefault("Id", objectId);
                if (node != null)
                {
                    indexedNetworkNodes.Remove(node);
                }
            }
            else
            {
                LinkableDbCacheObject objectToRemove = indexedLinkableNetworkObjects.FirstOrDefault("Id", objectId);
                if (objectToRemove != null)
                {
                    indexedLinkableNetworkObjects.Remove(objectToRemove);
                    
                    // Keys are first copied into a list, because removing from a dictionary while
                    // enumerating its Keys throws. Removal with the new objects works only because
                    // keys compare by FirstId and SecondId, the same equality the ContainsKey
                    // lookups elsewhere rely on.
                    List<LinkDbCacheObject> linksToRemove = objectLinks.Keys
                        .Where(item => item.FirstId == objectId || item.SecondId == objectId)
                        .Select(item => new LinkDbCacheObject() { FirstId = item.FirstId, SecondId = item.SecondId })
                        .ToList();

                    foreach(LinkDbCacheObject linkKey in  linksToRemove)
                    {
                        this.objectLinks.Remove(linkKey);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the property of the specified object.
        /// </summary>
        /// <param name="objectId">The identifier of a network object.</param>
        /// <param name="objectType">Тип of a network object.</param>
        /// <param name="propertyName">The name of the object.</param>
        /// <param name="newValue">Новое objects.</param>
        public void UpdateNetworkObject(int objectId, DomainModel objectType, string propertyName, object newValue)
        {
            // Coordinators and endpoints are never updated here; only linkable objects are.
            if ((DomainModel.Endpoint | DomainModel.Coordinator).HasFlag(objectType))
            {
                return;
            }

            LinkableDbCacheObject objectToUpdate = indexedLinkableNetworkObjects.FirstOrDefault(p => p.Id == objectId);
            
            if (objectToUpdate != null && string.Equals(propertyName, "CollectiveTypeIdentifier"))
            {
                // The old hash is captured before the property changes, so the index can find the
                // entry under its previous key and move it. Skipping UpdateIndexValue would leave
                // the "CollectiveTypeIdentifierHashCode" index pointing at the old value.
                var innerNetworkIdentifierHashCode = objectToUpdate.CollectiveTypeIdentifierHashCode;
                objectToUpdate.CollectiveTypeIdentifier = (Int32) newValue;
                indexedLinkableNetworkObjects.UpdateIndexValue("CollectiveTypeIdentifierHashCode", innerNetworkIdentifierHashCode);
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Returns the information about whether there is a reference a fact of registration to perform the task between the objects.
        /// </summary>
        /// <param name="firstId">The identifier of the first object in the communication.</param>
        /// <param name="secondId">The identifier of the second object in communication.</param>
        /// <param name="firstType">Тип first object.</param>
        /// <param name="secondType">The type of the second object.</param>
        private bool AppliedTaskRegistrationExists(int firstId, int secondId, DomainModel firstType, DomainModel secondType)
        {
            // Task registrations are keyed with the node first and the task second, whatever order
            // the caller passes. Any other type pair is logged and counts as absent.
            if ((DomainModel.Coordinator | DomainModel.Endpoint).HasFlag(firstType) && secondType == DomainModel.AppliedTask)
            {
                return IsContainsAppliedTaskRegistration(new LinkDbCacheObject { FirstId = firstId, SecondId = secondId });
            }

            if ((DomainModel.Coordinator | DomainModel.Endpoint).HasFlag(secondType) && firstType == DomainModel.AppliedTask)
            {
                return IsContainsAppliedTaskRegistration(new LinkDbCacheObject { FirstId = secondId, SecondId = firstId });
            }

            WinNccLogger.WriteWarning(GetWarningMessageForLink(firstId, secondId, AssociationType.AppliedTaskRegistration, firstType, secondType), "Import");
            return false;
        }

        /// <summary>
        /// Returns the information about whether there is a connection between objects.
        /// </summary>
        /// <param name="firstId">The identifier of the first object in the communication.</param>
        /// <param name="secondId">The identifier of the second object in communication.</param>
        /// <param name="firstType">Тип first object.</param>
        /// <param name="secondType">The type of the second object.</param>
        private bool CollectiveLinkExists(int firstId, int secondId, DomainModel firstType, DomainModel secondType)
        {
            // Group links are keyed with the group first and the coordinator or endpoint second.
            // Any other type pair is logged and reported as absent.
            if ((DomainModel.Coordinator | DomainModel.Endpoint).HasFlag(secondType))
            {
                if (firstType == DomainModel.User || firstType == DomainModel.Division)
                {
                    return IsContainsCollective(new LinkDbCacheObject { FirstId = firstId, SecondId = secondId });
                }
            }

            if ((DomainModel.Coordinator | DomainModel.Endpoint).HasFlag(firstType))
            {
                if (secondType == DomainModel.User || secondType == DomainModel.Division)
                {
                    return IsContainsCollective(new LinkDbCacheObject { FirstId = secondId, SecondId = firstId });
                }
            }

            WinNccLogger.WriteWarning(GetWarningMessageForLink(firstId, secondId, AssociationType.Collective, firstType, secondType), "Import");
            return false;
        }

        /// <summary>
        /// Gets the object by the network relationship.
        /// </summary>
        /// <param name="firstId">The identifier of the first object in the communication.</param>
        /// <param name="secondId">The identifier of the second object in communication.</param>
        /// <returns></returns>
        private LinkDbCacheObject GetLinkableObjectsLink(int firstId, int secondId)
        {
            // Links are stored with the smaller identifier first, so (7, 3) and (3, 7) build the
            // same key, (3, 7). Any code that adds keys to objectLinks must keep this order, or
            // lookups will miss.
            if (firstId > secondId)
            {
                return new LinkDbCacheObject { FirstId = secondId, SecondId = firstId };
            }

            return new LinkDbCacheObject { FirstId = firstId, SecondId = secondId };
        }

        /// <summary>
        /// Gets the network component by an internal network identifier.
        /// </summary>
        /// <param name="innerNetworkIdentifier">The internal identifier of the network node.</param>
        /// <returns></returns>
        private NetworkNode GetNetworkNodeByInnerNetworkIdentifier(String innerNetworkIdentifier)
        {
            // The first four characters are read as a hex number inside the network and the next
            // four as a hex number. For example, "0001000A" gives 1 and 10. A string shorter than
            // eight characters, or one that is not hex, throws.
            int numberOnNetwork = int.Parse(innerNetworkIdentifier.Substring(0, 4), NumberStyles.HexNumber);
            int insideNetworkNumber = int.Parse(innerNetworkIdentifier.Substring(4, 4), NumberStyles.HexNumber);

            NetworkNode node = repository.GetNetworkNodeByInnerNetworkId(numberOnNetwork, insideNetworkNumber);

            return node;
        }

        /// <summary>
        /// Retrieves the warning message.
        /// </summary>
        /// <param name="firstId">The identifier of the first object in the communication.</param>
        /// <param name="secondId">The identifier of the second object in communication.</param>
        /// <param name="type">Тип link.</param>
        /// <param name="firstType">Тип first object.</param>
        /// <param name="secondType">The type of the second object.</param>
        /// <returns></returns>
        private String GetWarningMessageForLink(int firstId, int secondId, AssociationType type, DomainModel firstType, DomainModel secondType)
        {
            return String.Format(Resources.MessageString, type, firstId, secondId, firstType, secondType);
        }

        /// <summary>
        /// The initialization of the dictionaries applied tasks.
        /// </summary>
        private void InitializationAppliedTasks()
        {
            List<AppliedTask> defaultAppliedTasks = repository.GetEntityObjectsByQuery<AppliedTask>(new QueryObject(DomainModel.AppliedTask, false, false))
                                  .Where<AppliedTask>(x => x.IsDefault())
                                  .ToList();

            // Both dictionaries are keyed by task Code. Two default tasks with the same Code make
            // ToDictionary throw.
            appliedTaskIds = defaultAppliedTasks.ToDictionary(task => (Int32) task.Code, task => task.Id);

            // The flag is true when the task has at least one permission level. The integer is its
            // priority.
            appliedTaskData = defaultAppliedTasks.ToDictionary(item => item.Code, item => new Tuple<Boolean, Int32>(item.GetPermissionLevels().Any(), item.Priority));
        }

        /// <summary>
        /// Инициализирует клеш.
        /// </summary>
        private void Initialize()
        {
            // The connection is closed in the finally block even when one of the loads throws.
            var dataLoader = new ImportDataLoader(repository.ConnectionString);
            try
            {
                IEnumerable<NodeDbCacheObject> nodes = dataLoader.GetNetworkNodesForImport(trustedNetworkId);
                foreach (NodeDbCacheObject node in nodes)
                {
                    indexedNetworkNodes.Add(node);
                }

                IEnumerable<LinkableDbCacheObject> linkableObjects = dataLoader.GetLinkableNetworkObjectsForImport(trustedNetworkId);
                foreach (LinkableDbCacheObject linkableObject in linkableObjects)
                {
                    indexedLinkableNetworkObjects.Add(linkableObject);
                }

                // These assignments replace the empty dictionaries from the field initializers
                // with the loaded ones.
                collectives = dataLoader.GetCollectivesForImport(trustedNetworkId);
                usersInDivision = dataLoader.GetUserDivisionRegistrationsForImport(trustedNetworkId);
                objectLinks = dataLoader.GetLinksForImport(trustedNetworkId);
                appliedTaskRegistration = dataLoader.GetApplicationTaskRegistrationsForImport(trustedNetworkId);
                currentLegacyCollectives = dataLoader.GetExistingLegacyCollectives();
            }
            finally
            {
                dataLoader.CloseConnection();
            }
        }

        /// <summary>
        /// Returns the information about whether there is a link to register the task between objects.
        /// </summary>
        /// <param name="link">Temporary object.</param>
        private bool IsContainsAppliedTaskRegistration(LinkDbCacheObject link)
        {
            if (appliedTaskRegistration.ContainsKey(link))
            {
                // The flag records that the import matched this registration, so it is not listed
                // for deletion.
                appliedTaskRegistration[link] = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the information about whether there is a link to the group's objects.
        /// </summary>
        /// <param name="link">Temporary object.</param>
        private bool IsContainsCollective(LinkDbCacheObject link)
        {
            if (collectives.ContainsKey(link))
            {
                collectives[link] = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the information about whether there is a link between objects in the division.
        /// </summary>
        /// <param name="divisionId">Division ID</param>
        /// <param name="link">Temporary object.</param>
        private bool IsContainsUserInDivision(int divisionId, LinkDbCacheObject link)
        {
            if (usersInDivision.ContainsKey(divisionId) &&
                usersInDivision[divisionId].ContainsKey(link))
            {
                usersInDivision[divisionId][link] = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the information about whether there is the status of the relationship between objects.
        /// </summary>
        /// <param name="link">Temporary object.</param>
        private bool IsLinkableObjectsLinkExists(LinkDbCacheObject link)
        {
            if (objectLinks.ContainsKey(link))
            {
                // The entry is replaced by a new value that keeps the loaded LinkStatus and sets
                // IsUsed. GetLinksToDelete then skips this link. GetLinkStatus also goes through
                // here, so just reading a status counts as a match.
                objectLinks[link] = new LinkStatusDbCacheObject
                {
                    LinkStatus = objectLinks[link].LinkStatus,
                    IsUsed = true
                };

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the information about whether there is registration in the division's objects.
        /// </summary>
        /// <param name="firstId">The identifier of the first object in the communication.</param>
        /// <param name="secondId">The identifier of the second object in communication.</param>
        /// <param name="firstType">Тип first object.</param>
        /// <param name="secondType">The type of the second object.</param>
        private bool UserDivisionRegistrationExists(int firstId, int secondId, DomainModel firstType, DomainModel secondType)
        {
            if (firstType == DomainModel.Division && secondType == DomainModel.User)
            {
                // The division is keyed by the SubscriberGroup identifier, which is also the first
                // identifier of the link.
                return IsContainsUserInDivision(firstId, new LinkDbCacheObject { FirstId = firstId, SecondId = secondId});
            }
            
            if (secondType == DomainModel.Division && firstType == DomainModel.User)
            {
                return IsContainsUserInDivision(secondId, new LinkDbCacheObject { FirstId = secondId, SecondId = firstId});
            }

            // Pairs that are not one SubscriberGroup and one CoordinatedGroup are logged and
            // treated as absent rather than throwing.
            Core.WinNccLogger.WriteWarning(GetWarningMessageForLink(firstId, secondId, AssociationType.UserDivisionRegistration, firstType, secondType), "Import");
            return false;
        }

        #endregion
    } 
}
