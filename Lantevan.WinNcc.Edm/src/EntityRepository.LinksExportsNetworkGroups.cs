/*
 * Answers read-only lookups for the entity repository: exported network objects, links between
 * users, divisions and network nodes, network groups, licenses, certificate counts and node
 * numbering. Many methods run raw SQL or stored procedures through the shared unitOfWork and map
 * positional object[] rows into ints, dictionaries or link objects by column index, so column
 * order in each procedure is part of the contract. Others use LINQ, QueryOver or Criteria on the
 * same session, or Dapper over unitOfWork.GetConnection(). Several delegate to sub-repositories.
 * Long id lists go through Batch before querying.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm.Connections;
using Lantevan.WinNcc.Edm.NetworkStatistic;
using Lantevan.WinNcc.Edm.NHibernate.Repositories;
using Lantevan.WinNcc.ServiceLocation;
using Unity;
using NHibernate;
using NHibernate.Criterion;

namespace Lantevan.WinNcc.Edm
{
    public partial class EntityRepository : IEntityRepository, IDisposable
    {
        /// <summary>
        /// The filter keeps objects whose ExportedNetworks collection holds a network with this id.
        /// The IQueryable is lazy, so the query runs only when the caller enumerates it.
        /// </summary>
        public IQueryable<T> GetExportedObjects<T>(int trustedNetworkId) where T : NetworkObject
        {
            return Query<T>().Where(networkObject => Enumerable.Contains(networkObject.ExportedNetworks.Select(network => network.Id), trustedNetworkId));
        }

        /// <summary>
        /// Column 0 of each procedure row becomes the key and column 1 the value. Both columns must
        /// come back as int, or the unboxing cast throws InvalidCastException.
        /// </summary>
        public IDictionary<int, int> GetFirewallSettingsNetworkNodeRelations(int nodeId)
        {
            var query = unitOfWork.CreateSqlQuery("exec [Ncc].[usp_GetFirewallSettingsIdsAssociatedWithNetworkNodesIds] @networkNodeId = :nodeId").
                SetParameter("nodeId", nodeId);

            var result = query.List<object[]>();
            var relations = new Dictionary<int, int>();

            // Dictionary.Add throws ArgumentException if the procedure returns the same column-0
            // value twice.
            foreach (var row in result)
                relations.Add((int)row[0], (int)row[1]);

            return relations;
        }

        public User GetFirstUserRegistredOnNetworkNode(int networkNodeId)
        {
            // A user qualifies when its network object belongs to the own network (IsOwnNetwork =
            // 1) and it has a collective on the given node. TOP 1 limits the result to one id.
            string sqlQuery = "SELECT TOP 1 u.ID " +
                              "FROM Ncc.[User] u " +
                              "JOIN Ncc.NetworkObject nObj " +
                              "ON nObj.ID = u.ID " +
                              "JOIN Ncc.Network net " +
                              "ON net.ID = nObj.NetworkID " +
                              "JOIN Ncc.Collective c " +
                              "ON c.LinkableNetworkObjectID = u.ID " +
                              "WHERE net.IsOwnNetwork = 1 " +
                              "AND c.NetworkNodeID = :NetworkNodeId";

            var firstUserOnNode = unitOfWork.CreateSqlQuery(sqlQuery)
                .SetParameter("NetworkNodeId", networkNodeId)
                .UniqueResult<int?>();

            // With no matching row the nullable id is null and so is the result; otherwise the
            // User entity is loaded by that id through the session.
            return ((firstUserOnNode == null) ? (null) : (unitOfWork.Get<User>(firstUserOnNode.Value)));
        }

        public List<ForbiddenCollective> GetForbiddenCollectives(int innerNodeId)
        {
            return Query<ForbiddenCollective>()
                .Where(x => x.InnerNetworkIdentifier == innerNodeId)
                .ToList();
        }

        public FreeCollectiveType GetFreeCollectiveType()
        {
            // Ordering by Id makes the lowest-id row the one returned; null when the table is
            // empty.
            return Query<FreeCollectiveType>().OrderBy(x => x.Id).FirstOrDefault();
        }

        public License GetGeneralLicense()
        {
            // The general license is the one bound to no network whose LicenseType casts to 1.
            return Query<License>().FirstOrDefault(x => x.Network == null && (int)x.LicenseType == 1);
        }

        public List<NetworkGroupDto> GetGroupsWhichLinkNetworkNodes(int node1Id, int node2Id)
        {
            // Dapper binds the anonymous object's properties by name to @Node1ID and @Node2ID in
            // the exec text.
            var parameters = new { Node1ID = node1Id, Node2ID = node2Id };
            return unitOfWork.GetConnection()
                .Query<NetworkGroupDto>("exec [Ncc].[usp_GetGroupsWhichLinkNetworkNodes] @Node1ID, @Node2ID", parameters).ToList();

        }

        public IEnumerable<int> GetIdOfNetworkNodesWichUseNodeInFirewallSettings(int nodeId)
        {
            // This method opens its own connection from a ConnectionFactory resolved through the
            // service locator, so it runs outside the unitOfWork session and its transaction.
            var connectionFactory = ServiceLocator.Current.Resolve<ConnectionFactory>();
            using (var connection = connectionFactory.Create())
            {
                connection.Open();
                // Read uncommitted lets the select see rows that other transactions have not
                // committed. A node matches if the given id is either its firewall coordinator or
                // its input connection coordinator.
                const string script = @"set transaction isolation level read uncommitted 
                                       begin transaction 
 
                                    select NodeID from [Ncc].vw_NodeFirewallSettings
                                        where FirewallCoordinatorID = @CoordinatorId or InputConnectionCoordinatorID = @CoordinatorId
 
                                    commit";

                var parameters = new { CoordinatorId = nodeId };

                // Dapper's Query buffers rows by default, so the ids are fully read before the
                // using block disposes the connection.
                return connection.Query<int>(script, parameters);
            }
        }

        public ImportContent GetImportContent(
            int trustedNetworkNumber)
        {
            return NetworkRepository.GetImportContent(trustedNetworkNumber);
        }

        public int GetIssuedInnerCertificates()
        {
            // COUNT(*) over the view gives the number of internal certificates as a single int.
            string sqlQuery = @"select COUNT(*) FROM [Kca].[vw_InternalCertificate]";

            return unitOfWork.CreateSqlQuery(sqlQuery).UniqueResult<int>();
        }

        public int GetIssuedOuterCertificates()
        {
            string sqlQuery = @"select COUNT(*) FROM [Kca].[vw_ExternalCertificate]";

            return unitOfWork.CreateSqlQuery(sqlQuery).UniqueResult<int>();
        }


        public byte[] GetKcaDictionaryContentByType(int typeId)
        {
            // UniqueResult gives null when no dictionary row has this type and throws if more than
            // one does.
            return unitOfWork.CreateSqlQuery(@"SELECT Content FROM Kca.Dictionary WHERE TypeID = :typeId")
                .SetParameter("typeId", typeId)
                .UniqueResult<byte[]>();
        }

        public Lantevan.WinNcc.Contracts.Enumerations.KeyInformationStatus GetKeyDiskStatusForNode(int nodeId)
        {
            var query = unitOfWork.CreateSqlQuery("exec [Ncc].[usp_GetKeyInformationStatusForNode] @nodeId = :nodeId").
                SetParameter("nodeId", nodeId);

            // Only the first value of the procedure's result is used.
            var result = query.List<int?>();

            // An empty result gives null, which is read as the enum's default value.
            var status = result.FirstOrDefault();
            return (Contracts.Enumerations.KeyInformationStatus)status.GetValueOrDefault();

        }

        public LicensePool GetLicensePool()
        {
            // Licenses bound to a network are split by their content. One that is simple, or whose
            // network number equals the main network number (for example 5 and 5), is the network
            // license. Non-simple ones with differing numbers (for example 7 against main 5) are
            // inner-network licenses.
            var licenses = GetAllLicenses();
            var licensesInfo = licenses.Where(x => x.Network != null).Select(x => x.Content).ToList();
            // SingleOrDefault throws if more than one license matches and gives null if none does.
            var networkLicense = licensesInfo.SingleOrDefault(x =>
                x.IsSimple() || x.NetworkInformation.NetworkNumber == x.NetworkInformation.MainNetworkNumber);
            var innerNetworkLicenses =
                licensesInfo.Where(
                    x => !x.IsSimple() && x.NetworkInformation.NetworkNumber != x.NetworkInformation.MainNetworkNumber).ToList();
            // The dispatcher license is the single license with no network; a second one makes
            // SingleOrDefault throw.
            var dispatcherLicense = licenses.Where(x => x.Network == null).Select(x => x.Content).SingleOrDefault();
            return new LicensePool(dispatcherLicense, networkLicense, innerNetworkLicenses);
        }

        public IEnumerable<LinkedCollective> GetLinkedCollectivesByNetworkNodeId(int networkNodeId)
        {
            var query = unitOfWork.CreateSqlQuery("exec [Ncc].[usp_GetLinkedCollectivesByNetworkNodeId] @networkNodeId = :networkNodeId").
                SetParameter("networkNodeId", networkNodeId);

            var result = query.List<object[]>();

            // Each row must carry four int columns, in the order first object, first node, second
            // object, second node. The Select is deferred but runs over the already loaded list.
            return result.Select(x => new LinkedCollective
            {
                FirstLinkableNetworkObjectID = (int)x[0],
                FirstNetworkNodeID = (int)x[1],
                SecondLinkableNetworkObjectID = (int)x[2],
                SecondNetworkNodeID = (int)x[3]
            });
        }

        public List<int> GetLinkedDivisionIdsForStatistic(UserInfo user)
        {
            return NetworkStatisticsRepository.GetLinkedDivisionIdsForStatistic(user);
        }

        public IEnumerable<int> GetLinkedNetworkNodesByLinkableNetworkObjects(LinkableNetworkObject lno1, LinkableNetworkObject lno2)
        {
            var query =
                unitOfWork.CreateSqlQuery("exec [Ncc].[usp_GetNetworkNodeLinksByLinkedLinkableNetworkObjects] @link1 =:link1, @link2 =:link2")
                    .SetParameter("link1", lno1.Id)
                    .SetParameter("link2", lno2.Id);

            var result = query.List<object[]>();
            // Column-0 ids come first, then column-1 ids. Rows (1,2) and (3,4) give [1,3,2,4], and
            // duplicates are kept.
            var nodeIds = new List<int>(result.Select(x => (int) x[0]));
            nodeIds.AddRange(result.Select(x=>(int) x[1]));
            return nodeIds;
        }

        public List<int> GetLinkedNodeIdsForStatistic(NetworkNodeInfo node)
        {
            return NetworkStatisticsRepository.GetLinkedNodeIdsForStatistic(node);
        }

        public List<int> GetLinkedUserIdsForStatistic(UserInfo user)
        {
            return NetworkStatisticsRepository.GetLinkedUserIdsForStatistic(user);
        }

        /// <summary>
        /// Each link type runs its own import procedure for the trusted network and turns each row
        /// into a link object. Both linked ends are loaded through the matching sub-repository,
        /// which is two loads per row. A linkType outside the three cases returns an empty list.
        /// </summary>
        public IEnumerable<IObjectsLink2> GetLinksToSetStatus(int trustedNetworkId, DomainModel linkType)
        {
            var links = new List<IObjectsLink2>();
            switch (linkType)
            {
                case DomainModel.UsersLink:
                    {
                        object[][] usersLink;
                        usersLink = unitOfWork.CreateSqlQuery(
                            @"exec [Import].[usp_GetUsersLinkToSetLinkStatuses] @TrustedNetworkId = :trustedNetworkId").
                            SetParameter("trustedNetworkId", trustedNetworkId).List<object[]>().ToArray();

                        // User link rows are read as id, first user id, second user id, update
                        // time, status and change stamp, in that column order.
                        Array.ForEach(usersLink, x =>
                        {
                            var link = new UsersLink
                            {
                                Id = (int)x[0],
                                FirstLinkedUser = UserRepository.LoadById((int)x[1]),
                                SecondLinkedUser = UserRepository.LoadById((int)x[2]),
                                UpdateDateTime = (DateTime)x[3],
                                LinkStatus = (LinkStatus)x[4],
                                ChangeStamp = (byte[])x[5]
                            };
                            links.Add(link);
                        });

                        break;
                    }
                case DomainModel.UserDivisionLink:
                    {

                        object[][] userDivisionLink;
                        userDivisionLink = unitOfWork.CreateSqlQuery(
                            @"exec [Import].[usp_GetUserDivisionLinkToSetLinkStatuses] @TrustedNetworkId = :trustedNetworkId").
                            SetParameter("trustedNetworkId", trustedNetworkId).List<object[]>().ToArray();

                        // Same column layout as user links, with the division id in column 2
                        // loaded through DivisionRepository.
                        Array.ForEach(userDivisionLink, x =>
                        {
                            var link = new UserDivisionLink
                            {
                                Id = (int)x[0],
                                User = UserRepository.LoadById((int)x[1]),
                                Division = DivisionRepository.LoadById((int)x[2]),
                                UpdateDateTime = (DateTime)x[3],
                                LinkStatus = (LinkStatus)x[4],
                                ChangeStamp = (byte[])x[5]
                            };
                            links.Add(link);
                        });

                        break;
                    }
                case DomainModel.NetworkNodesLink:
                    {

                        object[][] networkNodesLink;
                        networkNodesLink = unitOfWork.CreateSqlQuery(
                            @"exec [Import].[usp_GetNetworkNodsLinkToSetLinkStatuses] @TrustedNetworkId = :trustedNetworkId").
                            SetParameter("trustedNetworkId", trustedNetworkId).List<object[]>().ToArray();

                        // Node link rows carry seven columns. TechnicalLinkReasons sits at index
                        // 5, which pushes the change stamp to index 6.
                        Array.ForEach(networkNodesLink, x =>
                        {
                            var firstNode = NetworkNodeRepository.LoadById((int)x[1]);
                            var secondNode = NetworkNodeRepository.LoadById((int)x[2]);
                            var link = new NetworkNodesLink
                            {
                                Id = (int)x[0],
                                FirstNetworkNode = firstNode,
                                SecondNetworkNode = secondNode,
                                UpdateDateTime = (DateTime)x[3],
                                LinkStatus = (LinkStatus)x[4],
                                TechnicalLinkReasons = (TechnicalLinkReasons)x[5],
                                ChangeStamp = (byte[])x[6]
                            };
                            links.Add(link);
                        });

                        break;
                    }
            }

            return links;
        }

        public T GetLocalCopy<T>(T entityObject)
            where T : EntityKeyObject
        {
            // The entity is fetched again in this unit of work by the name of its real type and
            // its id. A null argument returns default(T), which is null.
            if (entityObject != null)
                return unitOfWork.Get<T>(entityObject.GetRealType().Name, entityObject.Id);
            return default(T);
        }

        public int GetMaxNumberForNetworkNodeNameMask(string maskPrefix, string maskPostfix)
        {
            const string script =
                @"exec [Ncc].[usp_GetMaxNumberForNetworkNodeNameMask] @Prefix=:Prefix, @Postfix=:Postfix, @PrefixLength =:PrefixLength, @PostfixLength=:PostfixLength";
            // [%] is the T-SQL LIKE form of a literal percent sign, so a percent in the mask is
            // escaped rather than treated as a wildcard. The lengths are taken from the unescaped
            // strings: prefix "A%" is sent as "A[%]" with PrefixLength 2. A null prefix or postfix
            // throws NullReferenceException at Replace.
            return unitOfWork.CreateSqlQuery(script)
                .SetParameter("Prefix", maskPrefix.Replace("%", "[%]"))
                .SetParameter("Postfix", maskPostfix.Replace("%", "[%]"))
                .SetParameter("PrefixLength", maskPrefix.Length)
                .SetParameter("PostfixLength", maskPostfix.Length)
                .UniqueResult<int>();
        }

        public int GetMaxNumberOnCoordinator(int coordinatorId)
        {
            const string script =
                @"exec ncc.usp_GetMaxNumberOnCoordinator @CoordinatorId = :coordinatorId";
            return unitOfWork.CreateSqlQuery(script)
                .SetParameter("coordinatorId", coordinatorId)
                .UniqueResult<int>();
        }

        public AppliedTask GetNccAppliedTask()
        {
            // The Criteria matches on Code equal to the Ncc applied task number. UniqueResult
            // gives null for no match and throws for several.
            return unitOfWork.CreateCriteria<AppliedTask>().
                Add(Restrictions.Eq("Code", (int)AppliedTaskNumber.Ncc)).UniqueResult<AppliedTask>();
        }

        public string GetNetworAddressOfNccInOwnNetwork()
        {
            // Network number, coordinator number and number on coordinator are selected for
            // own-network workstations assigned the applied task whose Code is 4.
            string sqlQuery =
                @"SELECT net.Number as NetworkNumber, w.CoordinatorNumber, w.NumberOnCoordinator 
                            FROM Ncc.Workstation w
                            INNER JOIN Ncc.NetworkObject nOb ON (nOb.ID = w.ID)
                            INNER JOIN Ncc.Network net ON (net.ID = nOb.NetworkID)
                            INNER JOIN Ncc.NetworkNode_AppliedTask nnat ON (nnat.NetworkNodeID = w.ID)
                            INNER JOIN Ncc.AppliedTask at ON (at.ID = nnat.AppliedTaskID)
                            WHERE (net.IsOwnNetwork = 1) AND (at.Code = 4)";

            var result = unitOfWork.CreateSqlQuery(sqlQuery).List<object[]>();

            // Each value is formatted as four uppercase hex digits and the three are joined:
            // 0x1A2, 3 and 16 give "01A200030010". No row gives null, and more than one row makes
            // SingleOrDefault throw.
            return result.Select(x => string.Format("{0:X4}{1:X4}{2:X4}", x[0], x[1], x[2])).SingleOrDefault();
        }

        public Network GetNetworkByNumber(int networkNumber)
        {
            return NetworkRepository.GetNetworkByNumber(networkNumber);
        }

        public IEnumerable<Network> GetNetworkByOwnGatewayCoordinator(int ownGatewayCoordinatorId)
        {
            // JoinQueryOver joins each network to its gateway, keeping networks whose gateway's
            // own coordinator has the given id.
            return unitOfWork.Session.QueryOver<Network>()
                .Where(x => x.Gateway != null)
                .JoinQueryOver(x => x.Gateway)
                .Where(x => x.OwnGateCoordinator.Id == ownGatewayCoordinatorId)
                .List();
        }

        public IList<int> GetNetworkExportedObjectIdsByNetwork(int networkId)
        {
            // Returns raw ExportedObject ids without loading the objects.
            return
                unitOfWork.CreateSqlQuery("SELECT NetworkObjectId FROM [Ncc].[ExportedObject] WHERE NetworkId = :NetworkId")
                    .SetParameter("NetworkId", networkId).List<int>();
        }

        public IList<NetworkObject> GetNetworkExportedObjectsByNetwork(Network network)
        {
            var result =
                unitOfWork.CreateSqlQuery("SELECT NetworkObjectId FROM [Ncc].[ExportedObject] WHERE NetworkId = :NetworkId")
                    .SetParameter("NetworkId", network.Id).List<int>();
            // Ids are loaded as entities through Batch in chunks with GetNetworkObjectByIds. With
            // no ids, batching is skipped and an empty list is returned.
            if (result.Any())
                return Batch(result.ToList()).Query<NetworkObject>(GetNetworkObjectByIds<NetworkObject>);
            return new List<NetworkObject>();
        }

        public List<NetworkGroup> GetNetworkGroupsByIdList(IEnumerable<int> networkGroupIds)
        {
            return NetworkGroupRepository.GetNetworkGroupsByIdList(networkGroupIds);
        }

        public IEnumerable<NetworkGroupDto> GetNetworkGroupsForKeysAndDirectoriesSending(Boolean filterGroups, string nameFilter)
        {
            // A group qualifies when it is in the own network, has a non-zero
            // InnerNetworkIdentifier and its name contains NameFilter. It also needs at least one
            // node whose key info state is 2 when Filter is 1, or any of 2 to 6 when Filter is 0.
            // DISTINCT drops the repeats that arise when several nodes of one group match.
            const string sql = @"
                SELECT DISTINCT g.*, o.*
                FROM Ncc.NetworkGroup g
                INNER JOIN Ncc.NetworkObject o ON g.ID = o.ID
                INNER JOIN Ncc.Network net ON o.NetworkID = net.ID
                INNER JOIN Ncc.NetworkGroup_NetworkNode gn ON g.ID = gn.NetworkGroupID
                INNER JOIN Ncc.NetworkNode n ON gn.NetworkNodeID = n.ID
                WHERE g.InnerNetworkIdentifier <> 0 AND net.IsOwnNetwork = 1 AND
                    ((@Filter = 1 AND n.SummaryKeyInfoStateID = 2) OR (@Filter = 0 AND n.SummaryKeyInfoStateID IN (2, 3, 4, 5, 6)))
                     and g.Name like '%' + @NameFilter + '%'";
            // Dapper sends the bool as a bit, which is what the @Filter = 1 and @Filter = 0 tests
            // compare against.
            var parameters = new { Filter = filterGroups, NameFilter = nameFilter };
            return unitOfWork.GetConnection().Query<NetworkGroupDto>(sql, parameters).ToList();
        }

        public List<NetworkGroup> GetNetworkGroupsOfNetworkNodes(IEnumerable<int> nodes)
        {
            // Empty input returns at once, before any query runs.
            if (!nodes.Any())
            {
                return new List<NetworkGroup>();
            }
            // Groups are fetched for each chunk of node ids. A group shared by several nodes or
            // chunks can appear more than once, which Distinct then removes by the group's
            // equality.
            var result = Batch(nodes.ToList()).Query<NetworkGroup>(ids => NetworkNodeRepository.GetNetworkGroupsOfNetworkNodes(ids));
            return result.Distinct().ToList();
        }

        public NetworkNode GetNetworkNodeByInnerNetworkId(int networkNumber, int innerNetworkId)
        {
            // Take(1) with SingleOrDefault gives the first node matching both numbers, or null.
            return unitOfWork.Session.QueryOver<NetworkNode>().
                    Where(x => x.InnerNetworkIdentifier == innerNetworkId && x.NetworkNumber == networkNumber).Take(1).SingleOrDefault();
        }

        public List<int> GetNetworkNodeIdsAintInIpLir(List<string> nodes)
        {
            // Each entry is followed by a semicolon, so ["N1","N2"] becomes "N1;N2;" and an empty
            // list becomes an empty string.
            StringBuilder strNodes = new StringBuilder();

            foreach (var node in nodes)
            {
                strNodes.Append(node);
                strNodes.Append(";");
            }

            var query =
                unitOfWork.CreateSqlQuery("exec [Import].[usp_GetNetworkNodeIdsAintInIpLir] @NodeList = :NodeList")
                    .SetParameter("NodeList", strNodes.ToString());

            return query.List<int>().ToList();
        }

        public IEnumerable<int> GetNetworkNodeIdsForCreateDictionaries()
        {
            // Selects own-network nodes whose SummaryKeyInfoStateID is 0.
            const string queryString =
    @"SELECT nn.ID FROM Ncc.NetworkNode nn JOIN Ncc.NetworkObject no ON no.ID = nn.ID JOIN Ncc.Network n ON n.ID = no.NetworkID WHERE n.IsOwnNetwork = 1  AND nn.SummaryKeyInfoStateID = 0";

            var query =
                unitOfWork.CreateSqlQuery(queryString);

            return query.List<int>();
        }

        public List<NetworkNodeIDsForLinking> GetNetworkNodeIDsForLinking(int firstUserId, int secondUserNodeId)
        {
            // AliasToBean fills NetworkNodeIDsForLinking properties from result columns by alias
            // name. The secondUserNodeId argument is passed as @User2Id.
            return
                unitOfWork.CreateSqlQuery("exec [Ncc].[usp_GetNetworkNodeIDsForLinking] @User1Id = :User1Id, @User2Id = :User2Id")
                    .SetParameter("User1Id", firstUserId)
                    .SetParameter("User2Id", secondUserNodeId)
                    .SetResultTransformer(global::NHibernate.Transform.Transformers.AliasToBean(typeof(NetworkNodeIDsForLinking)))
                    .List<NetworkNodeIDsForLinking>().ToList();
        }
    }


}
