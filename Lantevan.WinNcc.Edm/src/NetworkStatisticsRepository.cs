/*
 * Reads statistics data for the own network straight from the Ncc schema with Dapper, over the
 * connection that UnitOfWork.GetConnection() returns. The GetAll methods list coordinators,
 * endpoints, workstations, users and divisions whose network has IsOwnNetwork = 1. The other
 * methods take one of the returned objects and pass only its Id as a SQL parameter to fetch
 * related ids, names, addresses, tasks and groups. Each method runs one query and puts the rows
 * into a new list. A small result class for DNS/WINS changes follows at the end.
 */
namespace Lantevan.WinNcc.Edm
{
    using System.Collections.Generic;
    using System.Linq;
    using Dapper;
    using Lantevan.WinNcc.Edm.NetworkStatistic;

    public class NetworkStatisticsRepository : Repository<EntityKeyObject>
    {
        public NetworkStatisticsRepository(UnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }

        /// <summary>
        /// Lists the coordinators of the own network; the inner joins drop any coordinator that
        /// lacks a NetworkNode or NetworkObject row.
        /// </summary>
        public List<NetworkNodeInfo> GetAllCoordinatorsInOwnNetworkForStatistic()
        {
           // DomainModel is a fixed constant formatted into the SQL, so every returned coordinator
           // carries the same value; the three node queries differ only in this constant and in
           // their source table.
           string sql = string.Format(@"
select c.ID as Id, 
nn.Name as Name, 
nn.InnerNetworkIdentifier as InnerNetworkIdentifier, 
n.Number as NetworkNumber,
{0} as DomainModel
from Ncc.Coordinator c
inner join Ncc.NetworkNode nn on nn.Id = c.Id
inner join Ncc.NetworkObject nobj on nobj.ID = c.ID
inner join Ncc.Network n on n.ID = nobj.NetworkID
where n.IsOwnNetwork = 1
", 2L);

           // Dapper maps columns to NetworkNodeInfo by their aliases, so renaming an alias leaves
           // that property unset.
           var result = UnitOfWork.GetConnection().Query<NetworkNodeInfo>(sql).ToList();
           return result;
        }

        public List<DivisionInfo> GetAllDivisionsInOwnNetworkForStatistic()
        {
            // The left join gives one row per linked user, or one row with a null UserID for a
            // division with no links. UserID is aliased as Id a second time because Dapper's
            // multi-mapping splits a row at a column named Id by default, so this column becomes
            // the int? part.
            string sql = @"
select d.ID as Id, d.Name as Name, n.Number as NetworkNumber, lo.CollectiveTypeIdentifier as CollectiveIdentifier, ud.UserID as Id
from Ncc.Division d
inner join Ncc.NetworkObject nobj on nobj.ID = d.ID
inner join Ncc.Network n on n.ID = nobj.NetworkID
inner join Ncc.LinkableNetworkObject lo on lo.ID = d.ID
left join Ncc.User_Division_Link ud on ud.DivisionID = d.ID
where n.IsOwnNetwork = 1
";

            // Rows for the same division arrive as separate DivisionInfo objects; the dictionary
            // keeps the first one per Id and collects user ids on it.
            var lookup = new Dictionary<int, DivisionInfo>();
            // Dapper buffers by default, so the callback runs for every row during this call; the
            // AsQueryable result is discarded and the list is built from the dictionary. Example:
            // rows (5, 10), (5, 11), (6, null) give division 5 with users 10 and 11 and division 6
            // with none added.
            UnitOfWork.GetConnection().Query<DivisionInfo, int?, DivisionInfo>(sql, (divisionInfo, userId) =>
            {
                DivisionInfo divisionInfoEntry;
                if (!lookup.TryGetValue(divisionInfo.Id, out divisionInfoEntry))
                {
                    lookup.Add(divisionInfo.Id, divisionInfoEntry = divisionInfo);
                }

                // A null userId comes from the left join on an unlinked division and adds nothing.
                if (userId.HasValue)
                {
                    divisionInfoEntry.LinkedUserIds.Add(userId.Value);
                }

                return divisionInfoEntry;
            }).AsQueryable();

            return lookup.Values.ToList();
        }

        /// <summary>
        /// Same shape as the coordinator query, but over Ncc.Endpoint and with its own DomainModel
        /// constant.
        /// </summary>
        public List<NetworkNodeInfo> GetAllEndpointsInOwnNetworkForStatistic()
        {
            string sql = string.Format(@"
select e.ID as Id, 
nn.Name as Name, 
nn.InnerNetworkIdentifier as InnerNetworkIdentifier, 
n.Number as NetworkNumber,
{0} as DomainModel
from Ncc.Endpoint e
inner join Ncc.NetworkNode nn on nn.Id = e.Id
inner join Ncc.NetworkObject nobj on nobj.ID = e.ID
inner join Ncc.Network n on n.ID = nobj.NetworkID
where n.IsOwnNetwork = 1
", 281474976710656L);

            var result = UnitOfWork.GetConnection().Query<NetworkNodeInfo>(sql).ToList();
            return result;
        }

        public List<UserInfo> GetAllUsersInOwnNetworkForStatistic()
        {
            // Users have no NetworkNode row, so there is no DomainModel column; [User] is
            // bracketed because User is a reserved word in SQL Server.
            string sql = @"
select u.ID as Id, u.Name as Name, u.InnerNetworkIdentifier as InnerNetworkIdentifier, n.Number as NetworkNumber
from Ncc.[User] u
inner join Ncc.NetworkObject nobj on nobj.ID = u.ID
inner join Ncc.Network n on n.ID = nobj.NetworkID
where n.IsOwnNetwork = 1
";

            var result = UnitOfWork.GetConnection().Query<UserInfo>(sql).ToList();
            return result;
        }

        public List<NetworkNodeInfo> GetAllWorkstationsInOwnNetworkForStatistic()
        {
            // Same shape as the coordinator query, over Ncc.Workstation.
            string sql = string.Format(@"
select w.ID as Id, 
nn.Name as Name, 
nn.InnerNetworkIdentifier as InnerNetworkIdentifier, 
n.Number as NetworkNumber,
{0} as DomainModel
from Ncc.Workstation w
inner join Ncc.NetworkNode nn on nn.Id = w.Id
inner join Ncc.NetworkObject nobj on nobj.ID = w.ID
inner join Ncc.Network n on n.ID = nobj.NetworkID
where n.IsOwnNetwork = 1
", 4L);

            var result = UnitOfWork.GetConnection().Query<NetworkNodeInfo>(sql).ToList();
            return result;
        }

        /// <summary>
        /// Returns own-network divisions where the user is registered, read from
        /// User_Division_Registration; links are read from User_Division_Link by
        /// GetLinkedDivisionIdsForStatistic.
        /// </summary>
        public List<int> GetDivisionsOfUserForStatistic(UserInfo user)
        {
            string sql = @"
select d.ID as Id
from Ncc.Division d
inner join Ncc.NetworkObject nobj on nobj.ID = d.ID
inner join Ncc.Network n on n.ID = nobj.NetworkID
inner join Ncc.User_Division_Registration ud on ud.DivisionID = d.ID and ud.UserID = @userId
where n.IsOwnNetwork = 1
";

            var result = UnitOfWork.GetConnection().Query<int>(sql, new { userId = user.Id }).ToList();
            return result;
        }

        public List<int> GetEndpointIdsOnCoordinatorForStatistic(NetworkNodeInfo coordinator)
        {
            // Unlike the GetAll queries there is no own-network filter: every endpoint whose
            // CoordinatorID equals the coordinator's Id is returned.
            string sql = @"
select e.ID as 'Id'
from Ncc.[Endpoint] e
where e.CoordinatorID = @coordinatorId
";
            var result = UnitOfWork.GetConnection().Query<int>(sql, new { coordinatorId = coordinator.Id }).ToList();
            return result;
        }

        /// <summary>
        /// Reads division ids straight from the link table and keeps only divisions in the own
        /// network.
        /// </summary>
        public List<int> GetLinkedDivisionIdsForStatistic(UserInfo user)
        {
            string sql = @"
select ud.DivisionID as Id
from Ncc.User_Division_Link ud
inner join Ncc.NetworkObject nobj on nobj.ID = ud.DivisionID
inner join Ncc.Network n on n.ID = nobj.NetworkID
where n.IsOwnNetwork = 1 and ud.UserID = @userId
";
            var result = UnitOfWork.GetConnection().Query<int>(sql, new { userId = user.Id }).ToList();
            return result;
        }

        public List<int> GetLinkedNodeIdsForStatistic(NetworkNodeInfo node)
        {
            // A link may store the node in either column, so both directions are queried, the
            // other end is returned and self-links are skipped. Example for node 3 with rows
            // (3,7), (9,3), (3,3): result 7 and 9. Union all keeps duplicates, so a pair stored in
            // both orders yields its id twice.
            string sql = @"
select nnnn.NetworkNode2ID as 'Id'
from Ncc.NetworkNode_NetworkNode nnnn
where nnnn.NetworkNode1ID <> nnnn.NetworkNode2ID and nnnn.NetworkNode1ID = @nodeId
union all
select nnnn.NetworkNode1ID as 'Id'
from Ncc.NetworkNode_NetworkNode nnnn
where nnnn.NetworkNode1ID <> nnnn.NetworkNode2ID and nnnn.NetworkNode2ID = @nodeId
";
            var result = UnitOfWork.GetConnection().Query<int>(sql, new { nodeId = node.Id }).ToList();
            return result;
        }

        public List<int> GetLinkedUserIdsForStatistic(UserInfo user)
        {
            // Same two-direction lookup as for nodes, over User_User_Link.
            string sql = @"
select uu.User2ID as 'Id'
from Ncc.User_User_Link uu 
where uu.User1ID <> uu.User2ID and uu.User1ID = @userId 
union all 
select uu.User1ID as 'Id'
from Ncc.User_User_Link uu 
where uu.User1ID <> uu.User2ID and uu.User2ID = @userId 
";
            var result = UnitOfWork.GetConnection().Query<int>(sql, new { userId = user.Id }).ToList();
            return result;
        }

        public List<AppliedTaskInfo> GetNodeAppliedTasksForStatistic(NetworkNodeInfo node)
        {
            // Applied tasks reach the node through NetworkNode_AppliedTask; a node with none gives
            // an empty list.
            string sql = @"
select at.Code as 'Code', at.Name as 'Name', at.ActivationDate as 'ActivationDate', at.ExpirationDate as 'ExpirationDate', at.MaxVersion as 'MaxVersion', at.LicenseObjectId as 'LicenseObjectId'
from Ncc.NetworkNode_AppliedTask nnat
inner join Ncc.AppliedTask at on at.ID = nnat.AppliedTaskID
where nnat.NetworkNodeID = @nodeId
";

            var result = UnitOfWork.GetConnection().Query<AppliedTaskInfo>(sql, new { nodeId = node.Id }).ToList();
            return result;
        }

        public List<DnsNameInfo> GetNodeDnsNamesForStatistic(NetworkNodeInfo node)
        {
            // The join to NetworkNode only matches the node's id, so the result is that node's DNS
            // names; the IP address and tunnel queries use the same pattern.
            string sql = @"
select d.Value as 'Value'
from Ncc.DnsName d
inner join Ncc.NetworkNode nn on nn.ID = d.NetworkNodeId
where nn.ID = @nodeId
";

            var result = UnitOfWork.GetConnection().Query<DnsNameInfo>(sql, new { nodeId = node.Id }).ToList();
            return result;
        }

        public List<OwnIpAddressInfo> GetNodeIpAddressesForStatistic(NetworkNodeInfo node)
        {
            // ip.Value has no alias; Dapper maps it by its column name Value.
            string sql = @"
select ip.Value
from Ncc.OwnIPAddress ip
inner join Ncc.NetworkNode nn on nn.ID = ip.NetworkNodeId
where nn.ID = @nodeId
";

            var result = UnitOfWork.GetConnection().Query<OwnIpAddressInfo>(sql, new { nodeId = node.Id }).ToList();
            return result;
        }

        public List<NetworkGroupInfo> GetNodeNetworkGroupsForStatistic(NetworkNodeInfo node)
        {
            // Groups whose InnerNetworkIdentifier is 0 are left out.
            string sql = @"
select ng.Name
from Ncc.NetworkGroup ng
inner join Ncc.NetworkGroup_NetworkNode ngnn on ngnn.NetworkGroupID = ng.ID
where ngnn.NetworkNodeID = @nodeId and ng.InnerNetworkIdentifier <> 0
";

            var result = UnitOfWork.GetConnection().Query<NetworkGroupInfo>(sql, new { nodeId = node.Id }).ToList();
            return result;
        }

        public List<TunnelIpRangeInfo> GetNodeTunnelsForStatistic(NetworkNodeInfo node)
        {
            // Dapper fills TunnelIpRangeInfo by the aliases LeftIP and RightIP.
            string sql = @"
select t.IPLeft as 'LeftIP', t.IPRight as 'RightIP'
from Ncc.TunnelIPRange t
inner join Ncc.NetworkNode nn on nn.ID = t.NetworkNodeId
where nn.ID = @nodeId
";

            var result = UnitOfWork.GetConnection().Query<TunnelIpRangeInfo>(sql, new { nodeId = node.Id }).ToList();
            return result;
        }

        public List<int> GetRegisteredUserIdsForStatistic(NetworkNodeInfo node)
        {
            // Reads Collective rows for the node; the inner join to User keeps only users, and the
            // row whose object id equals the node's own id is excluded.
            string sql = @"
select c.LinkableNetworkObjectID as 'Id'
from Ncc.Collective c
inner join Ncc.[User] u on u.Id = c.LinkableNetworkObjectID
where c.LinkableNetworkObjectID <> c.NetworkNodeID and c.NetworkNodeID = @nodeId
";
            var result = UnitOfWork.GetConnection().Query<int>(sql, new { nodeId = node.Id }).ToList();
            return result;
        }

        public List<int> GetWorkstationIdsOnCoordinatorForStatistic(NetworkNodeInfo coordinator)
        {
            // Workstations attached to the coordinator, again without an own-network filter.
            string sql = @"
select w.ID as 'Id'
from Ncc.Workstation w
where w.CoordinatorID = @coordinatorId
";
            var result = UnitOfWork.GetConnection().Query<int>(sql, new { coordinatorId = coordinator.Id }).ToList();
            return result;
        }
    }

    /// <summary>
    /// Three flags telling what a DNS/WINS setting operation changed; each is false until set.
    /// </summary>
    public class SetDnsWinsOperationResult
    {
        public bool DnsSegmentChanged { get; set; }

        public bool ServerCollectionChanged { get; set; }

        public bool ServersFromTrustedNetworksAdded { get; set; }
    }
}
