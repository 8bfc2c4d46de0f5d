/*
 * Lookup methods of the entity repository that reach the database in three ways: Dapper queries on
 * unitOfWork.GetConnection(), NHibernate SQL, criteria, QueryOver and LINQ queries through
 * unitOfWork, and pass-through calls to NetworkStatisticsRepository, NetworkNodeRepository and
 * NetworkRepository. Integer lists go to stored procedures as a DataTable bound as the table type
 * [Ncc].[IntArray]. The parameter name in the anonymous object must match the @-name in the exec
 * text. GetPreviousListForNewCoordinator and GetSimpleUsersRegistredOnNetworkNodes run their lists
 * through the Batch helper. GetObjectIdsByQuery is the one method that handles its own exceptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Stubs.SqlServer;
using System.Linq;
using Dapper;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Core.Extensions;
using Lantevan.WinNcc.Edm.NHibernate;
using Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors;
using Lantevan.WinNcc.Edm.NHibernate.Repositories;
using Lantevan.WinNcc.Edm.NHibernate.Utils;
using Lantevan.WinNcc.ExceptionHandling;
using Lantevan.WinNcc.Edm.NetworkStatistic;
using NetworkNodeInfo = Lantevan.WinNcc.Edm.NetworkStatistic.NetworkNodeInfo;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;

namespace Lantevan.WinNcc.Edm
{
	public partial class EntityRepository : IEntityRepository, IDisposable
	{
        public IEnumerable<int> GetNodeLinksBeetweenNetworgGroupsForRemoval(int sourceNetworkGroupId, int targetNetworkNodeId)
		{
            // Dapper turns the anonymous object's property names into the procedure's parameters,
            // so renaming the method arguments renames @sourceNetworkGroupId and
            // @targetNetworkNodeId as well. With CommandType.StoredProcedure, only the procedure
            // name is sent as the command text.
            return unitOfWork.GetConnection().Query<int>("[Ncc].[usp_GetNodeLinksBeetweenNetworgGroupsForRemoval]", new { sourceNetworkGroupId, targetNetworkNodeId }, commandType: CommandType.StoredProcedure);
		}

        /// <summary>
        /// Statistics lookups pass straight through to NetworkStatisticsRepository.
        /// GetNodeTunnelsForStatistic and GetRegisteredUserIdsForStatistic do the same.
        /// </summary>
        public List<NetworkGroupInfo> GetNodeNetworkGroupsForStatistic(NetworkNodeInfo node)
		{
			return NetworkStatisticsRepository.GetNodeNetworkGroupsForStatistic(node);
		}

        public List<int> GetNodesInFirewallSettings(List<int> nodes)
		{
			// The NodeList property binds to @NodeList in the exec text below. The list travels as
			// one table-valued parameter, not one parameter per id.
			var parameters = new { NodeList = nodes.ToDataTable().AsTableValuedParameter("[Ncc].[IntArray]") };
            return unitOfWork.GetConnection().Query<int>("exec [Ncc].[usp_GetNodesInFirewallSettings] @NodeList", parameters)
				.ToList();
		}

		public IEnumerable<NetworkNodeDto> GetNodesRegisteredInAppliedTask(int appliedTaskId, string nodeName, int pageNumber, int pageSize)
		{
			// Paging is zero-based over rows numbered in applied-task ID order. For example,
			// pageNumber 2 with pageSize 10 keeps rows 21 to 30. Only nodes of the own network are
			// counted. NodeType is 1 when the node has no Coordinator row and 0 when it has one.
			// The name filter is a substring LIKE, so % or _ in nodeName act as wildcards.
			const string queryStr = @"
                with NetworkNodes as
                (
                    select row_number() over(order by atask.ID) as RowNum,
                        atask.ID,
                        atask.NetworkNodeID,
						nn.[Name],
						nn.InnerNetworkIdentifier,
						[no].[Description],
                        n.Id as NetworkId,
                        (case when c.Id is null then 1 else 0 end) as NodeType
                    from Ncc.NetworkNode_AppliedTask atask
	                join ncc.NetworkNode nn on atask.NetworkNodeID = nn.ID
	                join ncc.NetworkObject [no] on [no].ID = nn.ID
	                join ncc.Network n on n.ID = [no].NetworkID
                    left join ncc.Coordinator c on c.Id = nn.Id
                    where atask.AppliedTaskID = @AppliedTaskId and nn.[Name] like '%' + @NodeName + '%'
                    and n.IsOwnNetwork = 1
                )
 
                select NetworkNodeID, [Name], InnerNetworkIdentifier, [Description], NodeType, NetworkId
                from NetworkNodes
                where RowNum between @PageNumber * @PageSize + 1 and (@PageNumber + 1) * @PageSize
                order by ID";

			var dataTable = ExecuteDataTable(queryStr,
				new SqlParameter("AppliedTaskId", appliedTaskId),
				new SqlParameter("NodeName", nodeName ?? string.Empty),
				new SqlParameter("PageNumber", pageNumber),
				new SqlParameter("PageSize", pageSize));

            // Rows are mapped by GetNetworkNodeDto and copied into an array, so the DataTable is
            // not kept by the caller.
            return dataTable.Rows.Cast<DataRow>().Select(row => GetNetworkNodeDto(row)).ToArray();
		}

        public List<TunnelIpRangeInfo> GetNodeTunnelsForStatistic(NetworkNodeInfo node)
		{
			return NetworkStatisticsRepository.GetNodeTunnelsForStatistic(node);
		}

		public NetworkNode GetNodeWithNccTask(int networkNumber)
		{
			// The projection yields one node per SynchronizeWithNcc registration. SingleOrDefault
			// therefore returns null when none match and throws when more than one registration
			// has this network number.
			return Query<AppliedTaskRegistration>()
					.Where(atr => atr.AppliedTask.Code == AppliedTaskNumber.SynchronizeWithNcc)
					.Select(atr => atr.NetworkNode)
					.SingleOrDefault(nn => nn.NetworkNumber == networkNumber);
		}

		public List<CoordinatorIDsForConflict> GetNotLinkedCoordinatorAndGatewayForLinkBetweenOwnCoordinatorAndTrustedWorkstation()
		{
			// The procedure takes no parameters. AliasToBean fills CoordinatorIDsForConflict by
			// matching result column aliases to property names, so a renamed column or property
			// leaves that value unset or fails the mapping. The next three methods use the same
			// pattern with other procedures.
			return unitOfWork.CreateSqlQuery("exec [Ncc].[usp_CheckConflictsForLinkBetweenOwnCoordinatorAndTrustedWorkstation]")
				.SetResultTransformer(Transformers.AliasToBean(typeof(CoordinatorIDsForConflict)))
				.List<CoordinatorIDsForConflict>()
				.ToList();
		}

		public List<CoordinatorIDsForConflict> GetNotLinkedCoordinatorAndGatewayForLinkBetweenOwnWorkstationAndTrustedNode()
		{
			return unitOfWork.CreateSqlQuery("exec [Ncc].[usp_CheckConflictsForLinkBetweenOwnWorkstationAndTrustedNode]")
				.SetResultTransformer(Transformers.AliasToBean(typeof(CoordinatorIDsForConflict)))
				.List<CoordinatorIDsForConflict>()
				.ToList();
		}

		public List<CoordinatorIDsForConflict> GetNotLinkedCoordinatorsForLinkedWorkstationAndCoordinatorConflicts()
		{
			return unitOfWork.CreateSqlQuery("exec [Ncc].[usp_CheckConflictForNotLinkedCoordinatorsWhenWorkstationLinksCoordinator]")
				.SetResultTransformer(Transformers.AliasToBean(typeof(CoordinatorIDsForConflict)))
				.List<CoordinatorIDsForConflict>()
				.ToList();
		}

		public List<CoordinatorIDsForConflict> GetNotLinkedCoordinatorsWithLinkedNodesConflicts()
		{
			return unitOfWork.CreateSqlQuery("exec [Ncc].[usp_CheckConflictForNotLinkedCoordinatorsWithLinkedWorkstations]")
				.SetResultTransformer(Transformers.AliasToBean(typeof(CoordinatorIDsForConflict)))
				.List<CoordinatorIDsForConflict>()
				.ToList();
		}

		public IEnumerable<UserDto> GetNotLinkedUsersByFilter(int userId, IEnumerable<int> networkIds, string nameFilter, int pageNumber, int pageSize)
		{
			// Each :Name placeholder is an NHibernate parameter fed into the procedure's @Name
			// argument. AliasToEntityMap returns every row as a map keyed by column alias.
			var users = unitOfWork.CreateSqlQuery("exec [Ncc].[usp_GetNotLinkedUsersByFilter] @NetworkList = :NetworkList, @UserId = :UserId, @NameFilter = :NameFilter, @PageNumber = :PageNumber, @PageSize = :PageSize")
				.SetParameterStructuredId("NetworkList", networkIds.ToDataTable())
				.SetParameter<int>("UserId", userId)
				.SetParameter<string>("NameFilter", nameFilter)
				.SetParameter<int>("PageNumber", pageNumber)
				.SetParameter<int>("PageSize", pageSize)
				.SetResultTransformer(Transformers.AliasToEntityMap)
				.List<Hashtable>();

			var result = new List<UserDto>();
			foreach (var user in users)
			{
				// The keys must equal the procedure's column names exactly, including "ID" and
				// "NetworkID". The int? casts accept a null value, while the plain int casts for
				// Id and NetworkId throw on null.
				var userDto = new UserDto()
				{
					CollectiveTypeIdentifier = (int?)user["CollectiveTypeIdentifier"],
					Description = (string)user["Description"],
					Id = (int)user["ID"],
					InnerNetworkIdentifier = (int?)user["InnerNetworkIdentifier"],
					Name = (string)user["Name"],
					NetworkId = (int)user["NetworkID"],
				};

				result.Add(userDto);
			}

			return result;
		}

        public IList<int> GetNumberInsideNetworksForOwnCoordinators()
		{
			// Joins each coordinator to its network and keeps own-network coordinators only.
			// Duplicate numbers are not removed.
			var insideNumbers = unitOfWork.Session.QueryOver<Coordinator>()
				.JoinQueryOver(x => x.Network)
				.Where(x => x.IsOwnNetwork)
				.Select(x => x.NumberInsideNetwork)
				.List<int>();

			return insideNumbers;
		}

		/// <summary>
		/// On failure the exception goes to ExceptionHandlerHelper.HandleException. If that returns
		/// true, the exception is rethrown with its stack intact. Otherwise the method returns an
		/// empty sequence, so callers see a failure as no matching ids.
		/// </summary>
		public virtual IEnumerable<int> GetObjectIdsByQuery(QueryObject query)
		{
			try
			{
				return queryProcessor.GetObjectIds(query);
			}
			catch (Exception ex)
			{
				if (ExceptionHandlerHelper.HandleException(ex))
				{
					throw;
				}

				return Enumerable.Empty<int>();
			}
		}

		public IEnumerable<IntegerPair> GetOwnInterserverChaneles()
		{
			// Both inner joins demand IsOwnNetwork = 1, so a channel appears only when both of its
			// coordinators lie in the own network.
			const string query = "SELECT [Coordinator1ID] AS FirstValue, [Coordinator2ID] AS SecondValue " +
			                     "FROM [Ncc].[InterserverChannel] ic " +
			                     "INNER JOIN Ncc.NetworkObject coord1 on coord1.ID = ic.Coordinator1ID " +
			                     "INNER JOIN Ncc.Network n1 on coord1.NetworkID = n1.ID AND n1.IsOwnNetwork = 1 " +
			                     "INNER JOIN Ncc.NetworkObject coord2 on coord2.ID = ic.Coordinator2ID " +
			                     "INNER JOIN Ncc.Network n2 on coord2.NetworkID = n2.ID AND n2.IsOwnNetwork = 1";
            
			var interserverChaneles = unitOfWork.CreateSqlQuery(query)
                .List<object[]>();

			// The rows are already fetched by List. This projection is lazy and builds new
			// IntegerPair objects on every enumeration, and each cast expects an int column.
			return interserverChaneles.Select(x =>
			{
				return new IntegerPair { FirstValue = (int)x[0], SecondValue = (int)x[1] };
			});
		}

		public License GetOwnLicense()
		{
			// Returns null when the own network has no licence. If there are several, whichever
			// the query returns first wins.
			return Query<License>().FirstOrDefault(x => x.Network.IsOwnNetwork);
		}

		public virtual Network GetOwnNetwork()
		{
			return NetworkRepository.GetOwnNetwork();
		}

		public AppliedTask GetPolicyManagerDefaultAppliedTask()
		{
			var policyManagerTasks = unitOfWork.CreateCriteria<AppliedTask>()
				.Add(Restrictions.Eq("Code", AppliedTaskNumber.ManagePolicyViaPolicyManager))
                .List<AppliedTask>();

			// Single throws unless exactly one ManagePolicyViaPolicyManager task satisfies
			// IsDefault(). A missing default or a duplicate default is an error here.
			return policyManagerTasks.Single(x => x.IsDefault());
		}

		public int GetPolicyManagerNetworkNodesCount()
		{
			const string query = "SELECT COUNT(*) FROM [Ncc].[PolicyManagerManagedNetworkNodes]";
			// SQL Server's COUNT(*) yields int, which matches UniqueResult<int>.
			return unitOfWork.CreateSqlQuery(query).UniqueResult<int>();
		}

		public IEnumerable<NetworkNodesLink> GetPossibleNetworkNodeLinksForProposedUsersLink(int linkableObject1Id, int linkableObject2Id, LinkStatus? proposedLinkStatus = LinkStatus.EnabledInOwnNetwork, int linkId = 0)
		{
			// The optional defaults, EnabledInOwnNetwork and linkId 0, are passed through
			// unchanged to NetworkNodeRepository.
			return NetworkNodeRepository.GetPossibleNetworkNodeLinksForProposedUsersLink(linkableObject1Id, linkableObject2Id, proposedLinkStatus, linkId);
		}

		public int GetPreviousCoordinators(int innerNetworkIdentifier)
		{
			return unitOfWork.CreateSqlQuery("exec [Ncc].[usp_GetNumberOfPreviousCoordinatorsByInnerNetworIdentifier] @innerNetworkIdentifier = :innerNetworkIdentifier")
				.SetParameter<int>("innerNetworkIdentifier", innerNetworkIdentifier)
				.UniqueResult<int>();
		}

		public IEnumerable<PreviousCoordinator> GetPreviousListForNewCoordinator(int coordinatorId)
		{
			const string query = "EXEC [Ncc].[usp_GetPreviousListForNewCoordinator] @CoordinatorId = :CoordinatorId";
			// The procedure returns workstation ids. These are materialised first so the emptiness
			// check below does not run the query twice.
			var workstationIds = unitOfWork
				.CreateSqlQuery(query)
				.SetParameter<int>("CoordinatorId", coordinatorId)
				.List<int>()
				.ToArray();

			// The Batch helper is skipped when there are no ids, which yields an empty sequence
			// instead of calling GetPreviousCoordinatorByWorkstationIds with an empty list.
			return workstationIds.Any()
				? Batch(workstationIds.ToList()).Query(GetPreviousCoordinatorByWorkstationIds)
				: Enumerable.Empty<PreviousCoordinator>();
		}

		public IEnumerable<NetworkNodesLink> GetProposedNetworkNodeLinkStatusesForUserNodeRelation(int userId, int nodeId, bool shouldDelete = false)
		{
			return NetworkNodeRepository.GetProposedNetworkNodeLinkStatusesForUserNodeRelation(userId, nodeId, shouldDelete);
		}

        public List<int> GetRegisteredUserIdsForStatistic(NetworkNodeInfo node)
		{
			return NetworkStatisticsRepository.GetRegisteredUserIdsForStatistic(node);
		}

		public IEnumerable<NetworkNodeDto> GetSimpleCoordinatorDtoByIdList(IEnumerable<int> idList)
		{
			// Distinct sends each id only once. Dapper maps columns to CoordinatorDto properties
			// by name, and the result is exposed as NetworkNodeDto. The endpoint, user and
			// workstation variants below follow the same pattern with their own procedure and DTO
			// type.
			var parameters = new { NodeList = idList.Distinct().ToDataTable().AsTableValuedParameter("[Ncc].[IntArray]") };
            return unitOfWork.GetConnection().Query<CoordinatorDto>("exec [Ncc].[usp_GetCoordinatorDtoByIdList] @NodeList", parameters)
				.ToList();
		}

		public IEnumerable<NetworkNodeDto> GetSimpleEndpointDtoByIdList(IEnumerable<int> idList)
		{
			var parameters = new { NodeList = idList.Distinct().ToDataTable().AsTableValuedParameter("[Ncc].[IntArray]") };
            return unitOfWork.GetConnection().Query<EndpointDto>("exec [Ncc].[usp_GetEndpointDtoByIdList] @NodeList", parameters)
				.ToList();
		}

		public IEnumerable<UserDto> GetSimpleUserDtoByIdList(IEnumerable<int> userIds)
		{
			var parameters = new { UserList = userIds.Distinct().ToDataTable().AsTableValuedParameter("[Ncc].[IntArray]") };
            return unitOfWork.GetConnection().Query<UserDto>("exec [Ncc].[usp_GetUserDtoByIdList] @UserList", parameters)
				.ToList();
		}

		public List<UserDto> GetSimpleUsersRegistredOnNetworkNodes(List<int> networkNodeIds)
		{
            // The ids pass through the Batch helper to GetUserDtosRegistredOnNetworkNodes, and the
            // combined result comes back as a List.
            return Batch(networkNodeIds).Query(GetUserDtosRegistredOnNetworkNodes);
		}

		public IEnumerable<NetworkNodeDto> GetSimpleWorkstationDtoByIdList(IEnumerable<int> idList)
		{
			var parameters = new { NodeList = idList.Distinct().ToDataTable().AsTableValuedParameter("[Ncc].[IntArray]") };
            return unitOfWork.GetConnection().Query<WorkstationDto>("exec [Ncc].[usp_GetWorkstationDtoByIdList] @NodeList", parameters)
				.ToList();
		}

		public IEnumerable<SoftwareUpdate> GetSoftwareUpdatesWithoutContent()
		{
			return GetAll<SoftwareUpdate>();
		}

		public SystemUser GetSystemUserByLogin(string login)
		{
			// Returns null when no system user has this login. If more than one matches, the first
			// returned is used.
			return Query<SystemUser>().FirstOrDefault(x => x.Login == login);
		}
	}
}
