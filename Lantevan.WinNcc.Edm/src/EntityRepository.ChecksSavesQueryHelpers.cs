/*
 * Existence checks, link creation, saving, refreshing and query-building helpers for the NCC
 * database, all on EntityRepository. Most members work through the shared unitOfWork, using
 * NHibernate native SQL, criteria or LINQ. A few checks instead open their own SqlConnection from
 * a ConnectionFactory resolved through ServiceLocator and run Dapper queries under
 * read-uncommitted isolation. Save(entity) only registers an entity with the session, and nothing
 * is written until Save() flushes inside a ReadCommitted transaction. The private static helpers
 * build SQL text, table-valued parameter tables and DTO lists for other parts of the class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Stubs.SqlServer;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Dapper;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.License.Sections;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Core.Extensions;
using Lantevan.WinNcc.Edm.Connections;
using Lantevan.WinNcc.Edm.NHibernate.Maps;
using Lantevan.WinNcc.Edm.NHibernate.Utils;
using Lantevan.WinNcc.Edm.Properties;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.ServiceLocation;
using Unity;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Linq;
using NHibernate.Type;

namespace Lantevan.WinNcc.Edm
{
	/// <summary>
	/// EntityRepository
	/// </summary>
	public partial class EntityRepository : IEntityRepository, IDisposable
	{
		#region methods

		/// <summary>
		/// An address is matched in one of two ways: as a workstation with this coordinator and
		/// number on it, or as a coordinator when numberOnCoordinator is 0. For example, network 5,
		/// coordinator 3, number 0 matches coordinator 3, while 5, 3, 7 matches workstation 7 on
		/// coordinator 3. The result is true when any such node holds the applied task whose code
		/// equals role.
		/// </summary>
		public bool IsNetworkNodeWithAddressRegisteredInRole(int networkNumber, int coordinatorNumber, int numberOnCoordinator, AppliedTaskNumber role)
		{
			// The query runs on a separate connection, outside the unit of work's connection and
			// transaction, so changes the session has not flushed are not seen.
			using (SqlConnection con = ServiceLocator.Current.Resolve<ConnectionFactory>().Create())
			{
				con.Open();
				// Read-uncommitted isolation lets rows from other transactions that are still open
				// be counted. The explicit transaction only wraps the single select.
				string sql = @"SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED 
BEGIN TRANSACTION 
 
select nn.ID
from ncc.NetworkNode nn 
inner join ncc.NetworkObject nobj on nobj.ID = nn.ID
inner join ncc.Network n on n.ID = nobj.NetworkID
inner join ncc.NetworkNode_AppliedTask nnat on nnat.NetworkNodeID = nn.ID
inner join ncc.AppliedTask at on at.id = nnat.AppliedTaskID
left join ncc.Workstation w on nn.ID = w.ID 
    and w.CoordinatorNumber = @CoordinatorNumber 
    and w.NumberOnCoordinator = @NumberOnCoordinator
left join ncc.Coordinator c on c.ID = nn.ID
    and c.NumberInsideNetwork = @CoordinatorNumber
    and 0 = @NumberOnCoordinator
 
where n.Number = @NetworkNumber and at.Code = @Role and (w.ID is not null or c.ID is not null)
 
COMMIT";

				return
					con.Query<int>(sql, new { NetworkNumber = networkNumber, CoordinatorNumber = coordinatorNumber, NumberOnCoordinator = numberOnCoordinator, Role = role })
						.Any();
			}
		}

		/// <summary>
		/// True when any NetworkNodeDnsServer row points at a DnsWinsAddress owned by the node
		/// serverId. The query runs on its own connection under read-uncommitted, like the method
		/// above.
		/// </summary>
		public bool IsNodesWithDnsServerExists(int serverId)
		{
			using (SqlConnection con = ServiceLocator.Current.Resolve<ConnectionFactory>().Create())
			{
				con.Open();
				const string sql = @"set transaction isolation level read uncommitted 
                                       begin transaction 
 
                                    select nnwa.Id from ncc.NetworkNodeDnsServer nnwa
                                             join ncc.DnsWinsAddress dwa on nnwa.AddressId = dwa.Id
                                             where dwa.NetworkNodeID = @NetworkNodeId
 
                                    commit";

                return con.Query<int>(sql, new {NetworkNodeId = serverId}).Any();
			}
		}

		/// <summary>
		/// Same check as the DNS variant, but against the NetworkNodeWinsServer table.
		/// </summary>
		public bool IsNodesWithWinsServerExists(int serverId)
		{
			using (SqlConnection con = ServiceLocator.Current.Resolve<ConnectionFactory>().Create())
			{
				con.Open();
				const string sql = @"set transaction isolation level read uncommitted 
                                       begin transaction 
 
                                    select nnwa.Id from ncc.NetworkNodeWinsServer nnwa
                                             join ncc.DnsWinsAddress dwa on nnwa.AddressId = dwa.Id
                                             where dwa.NetworkNodeID = @NetworkNodeId
 
                                    commit";

				return con.Query<int>(sql, new { NetworkNodeId = serverId }).Any();
			}
		}

		/// <summary>
		/// TOP 1 without ORDER BY means that when several nodes in the network hold the task, which
		/// one is returned is left to SQL Server. A returned ID of 0 is reported as not registered.
		/// </summary>
		public bool IsTaskRegisteredInNetwork(AppliedTaskNumber taskCode, int networkId, out int nodeId)
		{
			var sqlString = @"SELECT TOP 1 obj.ID
                                    FROM Ncc.[NetworkNode_AppliedTask] node_task 
                                    JOIN Ncc.[NetworkObject] obj ON (obj.ID = node_task.NetworkNodeID)
                                    JOIN Ncc.[AppliedTask] task ON (task.ID = node_task.AppliedTaskID)
                                    WHERE (obj.NetworkID = :networkId) AND (task.Code = :taskCode)";

			nodeId = unitOfWork.CreateSqlQuery(sqlString)
				.SetParameter("taskCode", (int)taskCode)
				.SetParameter("networkId", networkId)
				.UniqueResult<int>();

			return nodeId != 0;
		}

		/// <summary>
		/// The LINQ Any is translated by NHibernate into a database query, so the node's
		/// registrations are not loaded into memory.
		/// </summary>
		public bool IsTaskRegisteredOnNetworkNode(AppliedTaskNumber taskCode, int nodeId)
		{
			return unitOfWork.Query<AppliedTaskRegistration>()
				.Any(x => x.AppliedTask.Code == taskCode && x.NetworkNode.Id == nodeId);
		}

		/// <summary>
		/// Only aliases of users in the own network (IsOwnNetwork = 1) are compared, and the alias
		/// with ID aliasId is excluded so that it does not clash with itself. Example: if alias 11
		/// in the own network is also named "ops", checking alias 10 named "ops" returns false.
		/// </summary>
		public bool IsUserAliasUniqueInNetwork(int aliasId, string aliasName)
		{
		    var sqlString =
		        @"SELECT CASE WHEN EXISTS (
                    SELECT TOP 1 1 
                    FROM Ncc.UserAlias a
                    INNER JOIN Ncc.[User] u ON a.UserID = u.ID
                    INNER JOIN Ncc.NetworkObject o ON u.ID = o.ID
                    INNER JOIN Ncc.Network n ON o.NetworkID = n.ID
                    WHERE n.IsOwnNetwork = 1 AND a.Name = :Name AND a.ID <> :Id)
                THEN
                    CAST(0 AS bit)
                ELSE
                    CAST(1 AS bit)
                END";

			return unitOfWork.CreateSqlQuery(sqlString)
			                 .SetParameter("Id", aliasId)
			                 .SetParameter("Name", aliasName)
			                 .UniqueResult<bool>();
		}

		/// <summary>
		/// Returns whatever list of integers the stored procedure selects for the user.
		/// </summary>
		public IEnumerable<int> IsUserLastOnCoordinator(int userId)
		{
		    var sqlString = @"exec [Ncc].[usp_IsUserLastOnCoordinator] @UserId = :UserId";

			return unitOfWork.CreateSqlQuery(sqlString)
				.SetParameter("UserId", userId)
				.List<int>();
		}

		public bool IsUsersLinked(int firstUserId, int secondUserId)
		{
			return UserRepository.IsUsersLink(firstUserId, secondUserId);
		}

		/// <summary>
		/// The link ID is taken from EntityIdGenerator before the procedure is called and passed in
		/// explicitly. The link status is fixed at 0. UniqueResult is used only to execute the
		/// call.
		/// </summary>
		public void LinkUsersInInitialization(User first, User second)
		{
			int id = EntityIdGenerator.NextId<UsersLink>();

		    var sqlString = @"exec [Ncc].[usp_User_User_Link_Create] @user1ID = :first, @user2ID = :second, @LinkStatusID = 0, @id = :id";

			unitOfWork.CreateSqlQuery(sqlString)
				.SetParameter("first", first.Id)
				.SetParameter("second", second.Id)
				.SetParameter("id", id)
				.UniqueResult();
		}

		/// <summary>
		/// Same pattern as LinkUsersInInitialization. The ID comes from EntityIdGenerator, and both
		/// the link status and the flags are fixed at 0.
		/// </summary>
		public void LinkWithNetworkNodeInInitialization(NetworkNode first, NetworkNode second)
		{
			int id = EntityIdGenerator.NextId<NetworkNodesLink>();

            var sqlString = @"exec [Ncc].[usp_NetworkNode_NetworkNode_Create] @NetworkNode1ID = :first, @NetworkNode2ID = :second, @LinkStatusId = 0, @LinkFlags = 0, @Id = :id";

			unitOfWork.CreateSqlQuery(sqlString)
				.SetParameter("first", first.Id)
				.SetParameter("second", second.Id)
				.SetParameter("id", id)
				.UniqueResult();
		}

		/// <summary>
		/// Forces loading of a lazy NHibernate proxy or collection, so it can be used after the
		/// session is gone.
		/// </summary>
		public void LoadProperty(object property)
		{
			NHibernateUtil.Initialize(property);
		}

		/// <summary>
		/// A network with a matching name counts only when its gateway has either an own or a
		/// trusted gate coordinator. Same-named networks with neither are ignored.
		/// </summary>
		public bool NetworkWithSameNameExists(string name)
		{
			return
                Query<Network>().Where(x => x.Name == name).Any(
					x => x.Gateway.OwnGateCoordinator != null || x.Gateway.TrustedGateCoordinator != null);
		}

		/// <summary>
		/// Counts imports with ImportStatus 1 whose network is in networkIds. The result is true
		/// when the count is not zero.
		/// </summary>
		public bool NotProcessedImportExists(List<int> networkIds)
		{
			return
				unitOfWork.CreateCriteria<Import>().Add(Restrictions.Eq("ImportStatus", 1)).
					Add(Restrictions.In("Network.Id", networkIds))
				          .SetProjection(Projections.Count(Projections.Id())).UniqueResult<int>() != 0;
		}

		public IQueryable<T> Query<T>()
		{
			return unitOfWork.Query<T>();
		}

		/// <summary>
		/// Reloads the entities' state from the database, overwriting in-memory values held by the
		/// session.
		/// </summary>
		public void Refresh(IEnumerable<EntityKeyObject> entities)
		{
			this.unitOfWork.Refresh(entities);
		}

		/// <summary>
		/// Перезагружает сущность
		/// </summary>
		/// <param name="entity">Сущность</param>
		public void Refresh(EntityKeyObject entity)
		{
			Refresh(new[] {entity});
		}

		/// <summary>
		/// The ID is read before eviction because the evicted instance is then detached. Get loads
		/// a new instance, so callers must switch to the returned object.
		/// </summary>
		public T ReGet<T>(T entity) where T : EntityKeyObject
		{
			var id = entity.Id;
			this.unitOfWork.Evict(new[] { entity });
			return this.unitOfWork.Get<T>(id);
		}

		/// <summary>
		/// Удаляет все словари для указанного узла
		/// </summary>
		/// <param name="nodeId">Идентификатор узла</param>
		public void RemoveAllDictionariesForNode(int nodeId)
		{
			string sqlString = @"exec [Ncc].[usp_RemoveAllDictionariesForNode] @nodeId=:NodeId";

			// ExecuteUpdate runs the procedure immediately, not at the next flush.
			unitOfWork.CreateSqlQuery(sqlString).SetParameter("NodeId", nodeId).ExecuteUpdate();
		}

		/// <summary>
		/// Сброс словарей для указанных узлов
		/// </summary>
		/// <param name="ids">Список идентификаторов узлов</param>
		public void ResetDictionaries(IEnumerable<int> ids)
		{
		    var sqlString = @"exec [Ncc].[usp_ResetDictionaries] @ids = :ids";

			// The IDs are converted to a DataTable and sent as a structured (table-valued)
			// parameter, so the set is passed in one call.
			unitOfWork.CreateSqlQuery(sqlString)
			         .SetParameterStructuredId("ids", ids.ToDataTable())
			         .UniqueResult();
		}


		/// <summary>
		/// SaveOrUpdate only attaches the entity to the session. The database write happens when
		/// Save() or another flush runs.
		/// </summary>
		public void Save(EntityKeyObject entity)
		{
			this.unitOfWork.SaveOrUpdate(entity);
		}

		/// <summary>
		/// Сохраняет изменения в базу данных
		/// </summary>
		public void Save()
		{
			// Writes all pending session changes inside a ReadCommitted transaction.
			unitOfWork.TransactionalFlush(IsolationLevel.ReadCommitted);
		}

		public void SetObjectStateEntryAsModified(INccEntity2 entity)
		{
			entity.EntityStateEntry.MarkAsModified(false);
		}

		public virtual bool SuchDnsSegmentExists(string name)
		{
			// Exact name match translated to SQL, so case sensitivity follows the column's
			// collation.
			return unitOfWork.Query<DnsSegment>().Any(x => x.Name == name);
		}

		public virtual bool SuchDnsZoneExists(string name)
		{
			return unitOfWork.Query<DnsZone>().Any(x => x.Name == name);
		}

		public virtual bool SuchNetworkExists(string name)
		{
			return NetworkRepository.SuchNetworkExists(name);
		}

		public virtual bool SuchNetworkNodeOrNetworkGroupExists(string name, int id, int networkId)
		{
		    var sqlString = @"exec [Ncc].[usp_GetAmountOfNetworkNodesAndGroupsByName] @name=:Name, @networkId=:NetworkId, @id=:Id";

			// The procedure returns a count of network nodes and groups matching the name for the
			// given network and ID. Any non-zero count means a match exists.
			return unitOfWork.CreateSqlQuery(sqlString).SetParameter("Name", name).SetParameter("Id", id).SetParameter("NetworkId", networkId).UniqueResult<int>() != 0;
		}

		public bool SuchUserNameOrDivisionNameExists(string userNameOrDivisionName, int networkObjectId, int networkId)
		{
		    var sqlString = @"exec [Ncc].[usp_GetAmountOfUsersAndDivisionsByName] @name=:Name, @networkId=:NetworkId, @id=:Id";

			// Same count-based check as for nodes and groups, applied to users and divisions.
			return
				unitOfWork.CreateSqlQuery(sqlString).SetParameter("Name", userNameOrDivisionName).
					SetParameter("Id", networkObjectId).SetParameter("NetworkId", networkId).UniqueResult<int>() != 0;
		}

		public void UpdateDictionaryContent(byte[] content, DateTime time, int id)
		{
			var sqlString = @"update  [Ncc].[Dictionary] set Content = :content, Time = :time where ID = :id";

			// The content is bound as a binary blob so that large byte arrays are sent as
			// varbinary data. The UPDATE runs immediately.
			unitOfWork.CreateSqlQuery(sqlString)
			         .SetParameter("content", content, NHibernateUtil.BinaryBlob)
			         .SetParameter("time", time)
			         .SetInt32("id", id)
			         .ExecuteUpdate();
		}

		/// <summary>
		/// Nothing happens unless the licensed network exists, is the own network and has a node
		/// with the NCC task. If the license includes Policy Manager and PolicyManagerStart is not
		/// yet registered, one Policy Manager task is registered on that node and the session is
		/// flushed. If the license does not include it, the existing PolicyManagerStart
		/// registration is deleted.
		/// </summary>
		public void UpdatePolicyManagerUsage(LicenseInfo licenseInfo)
		{
			var network = GetNetworkByNumber(licenseInfo.NetworkInformation.NetworkNumber);
			if (network == null || !network.IsOwnNetwork)
			{
				return;
			}

			var node = GetNodeWithNccTask(network.Number);
			if (node == null)
			{
				return;
			}

			var taskFactory = ServiceLocator.Current.Resolve<AppliedTaskRegistrationFactory>();

            if (licenseInfo.HasPolicyManagerLicense())
            {
                if (node.AppliedTaskRegistrations.Any(i => i.AppliedTask.Code == AppliedTaskNumber.PolicyManagerStart))
                {
                    return;
                }

                var appliedTasks = GetPolicyManagerAppliedTasks().ToList();
                // SingleOrDefault throws InvalidOperationException if more than one task reports
                // IsDefault.
                var defaultTask = appliedTasks.SingleOrDefault(x => x.IsDefault());
                if (defaultTask != null && taskFactory.CheckLicenseConstraints(defaultTask))
                {
                    taskFactory.Create(node, defaultTask, null, null, null, true);
                }
                else
                {
                    // The fallback takes tasks in the order GetPolicyManagerAppliedTasks returns
                    // them and registers only the first one that passes license constraints. If
                    // none passes, nothing is created, but the flush below still runs.
                    foreach (var appliedTask in appliedTasks)
                    {
                        if (taskFactory.CheckLicenseConstraints(appliedTask))
                        {
                            taskFactory.Create(node, appliedTask, null, null, null, true);
                            break;
                        }
                    }
                }

                unitOfWork.Flush();
            }
            else
            {
                // SingleOrDefault throws if more than one node in the network holds
                // PolicyManagerStart, and returns null (ending the method) if none does.
                var registrationNode =
                    GetNodeInNetworkWithAppliedTask(licenseInfo.NetworkInformation.NetworkNumber,
                                                    AppliedTaskNumber.PolicyManagerStart).SingleOrDefault();
                if (registrationNode == null)
                {
                    return;
                }

                //Узнать регистрацию задачи "PolicyManagerStart" для регистрационного узла
                var registration = GetAppliedTaskRegistrationForNode(registrationNode,
                                                                     AppliedTaskNumber.PolicyManagerStart);
                //Удалить регистрацию задачи "PolicyManagerStart"
                Delete(registration);
            }
		}

		public int ValidatePolicyManageNetworkNode(int networkNodeId)
		{
			string sqlString = @"exec [Ncc].[usp_ValidatePolicyManageNetworkNode] @NetworkNodeId= :NetworkNodeId";

			// Returns the integer the procedure selects for the node.
			return unitOfWork.CreateSqlQuery(sqlString).SetParameter("NetworkNodeId", networkNodeId).UniqueResult<int>();
		}


		#endregion

		#region static methods

		/// <summary>
		/// Throws for a null query or an unset TargetType. Otherwise TargetType must be contained
		/// in the combined NetworkNode, Coordinator, Workstation and Endpoint flags: a single one
		/// of these, or a combination of them, passes. HasFlag is true for a zero value, so zero
		/// also passes.
		/// </summary>
		private static void CheckNetworkNodeQueryHelperMethodContract(QueryObject query)
        {
            if (query == null)
            {
                throw new ArgumentNullException("query");
            }

            if (!query.TargetType.HasValue)
            {
                throw new ArgumentException(Resources.RequestTypeNotSet, "query");
            }

            if (!((DomainModel.NetworkNode | DomainModel.Coordinator | DomainModel.Workstation |
                DomainModel.Endpoint)).HasFlag(query.TargetType))
            {
                throw new ArgumentOutOfRangeException("query", Resources.WrongObjectTypeInRequest);
            }
        }

		/// <summary>
		/// Builds a select of node IDs with a NodeType code: 1 for coordinator, 2 for workstation,
		/// 4 for endpoint. Rows are limited to the own network and nodes whose
		/// SummaryKeyInfoStateID is not 0. Any other enum value throws ArgumentException.
		/// </summary>
		private static StringBuilder GetResetDictionariesQuery(NetworkNodeType nodeType)
		{
		    var nodeTypeString = "";
            switch (nodeType)
            {
                case NetworkNodeType.Coordinator:
                    nodeTypeString = "SELECT nn.ID, 1 AS NodeType FROM Ncc.NetworkNode nn JOIN Ncc.Coordinator c ON c.ID = nn.ID ";
                    break;
                case NetworkNodeType.Workstation:
                    nodeTypeString = "SELECT nn.ID, 2 AS NodeType FROM Ncc.NetworkNode nn JOIN Ncc.Workstation c ON c.ID = nn.ID ";
                    break;
		        case NetworkNodeType.Endpoint:
		            nodeTypeString = "SELECT nn.ID, 4 AS NodeType FROM Ncc.NetworkNode nn JOIN Ncc.[Endpoint] e ON e.ID = nn.ID ";
		            break;
		        case NetworkNodeType.Any:
		            // In the Any branch, nodes with neither a coordinator nor an endpoint row get
		            // 2. The workstation join is not used by the CASE.
		            nodeTypeString = @"
SELECT nn.ID, (
    CASE 
        when c.id is not null then 1 
        when e.id is not null then 4 
        else 2 
    END) AS NodeType
FROM Ncc.NetworkNode nn
LEFT JOIN Ncc.Coordinator c ON c.ID = nn.ID
LEFT JOIN Ncc.Workstation w ON w.ID = nn.ID
LEFT JOIN Ncc.[Endpoint] e ON e.ID = nn.ID
";
		            break;
                default:
                    throw new ArgumentException("Неопределенный тип узла.", "nodeType");
            }

            // A StringBuilder is returned so callers can append further clauses after the WHERE.
            var query = new StringBuilder();
            query.Append(nodeTypeString);
            // The leading space and the alias "no" join onto whichever select was chosen. Each
            // select already ends with a space or newline.
            query.Append(" JOIN Ncc.NetworkObject no ON no.ID = nn.ID JOIN Ncc.Network n ON n.ID = no.NetworkID");
            query.Append(" WHERE n.IsOwnNetwork = 1  AND nn.SummaryKeyInfoStateID <> 0");

		    return query;
		}

		private Batcher<T> Batch<T>(List<T> items)
		{
			// Splits items into batches of 500 each.
			return new Batcher<T>(items, 500);
		}

		private string ConvertAppliedTaskCodesToString(IEnumerable<int> appliedTaskCodes)
		{
			// Example: codes 1, 5 and 12 become "1;5;12", the format the *InAppliedTaskList
			// procedures receive as @taskCodeString. An empty sequence gives an empty string.
			return string.Join(";", appliedTaskCodes);
		}

		/// <summary>
		/// Runs one procedure call per group listed on the attribute. Codes shared by several
		/// groups appear more than once in the result.
		/// </summary>
		private IEnumerable<int> ConvertAppliedTaskGroupsToApplidTaskCodes(SoftwareUpdateTypeGroupAttribute attribute)
		{
			var result = new List<int>();
			//Для каждой группы из аттрибута
			foreach (var groupId in attribute.AppliedTaskGroup)
			{
				//Выбрать из справочника коды задач для текущей группы
                var sqlString = @"exec [Ncc].[usp_GetAppliedTaskCodesByGroupId] @AppliedTaskGroupID = :AppliedTaskGroupID";

				var codesByGroup = unitOfWork.CreateSqlQuery(sqlString)
					.SetParameter("AppliedTaskGroupID", (int)groupId)
					.List<int>();

				//Добавить в результат
				result.AddRange(codesByGroup);
			}

			return result;
		}

		/// <summary>
		/// Null parameter values are replaced with DBNull.Value, because ADO.NET does not send a
		/// plain null as SQL NULL. The SqlDataAdapter runs on the session's connection, which must
		/// be a SqlConnection, and the connection is not disposed here.
		/// </summary>
		private DataSet ExecuteDataSet(string sqlText, params DbParameter[] parameters)
		{
			foreach (var param in parameters)
			{
				if (param.Value == null)
				{
					param.Value = DBNull.Value;
				}
			}
			var connection = unitOfWork.GetConnection();
			var adapter = new SqlDataAdapter(sqlText, ((SqlConnection)connection));
			var sourceDataSet = new DataSet();
			adapter.SelectCommand.Parameters.AddRange(parameters);
			adapter.Fill(sourceDataSet);
			return sourceDataSet;
		}

		/// <summary>
		/// Returns only the first result set. The indexer throws if the batch produced no result
		/// set.
		/// </summary>
		private DataTable ExecuteDataTable(string sqlText, params DbParameter[] parameters)
		{
			var sourceDataSet = ExecuteDataSet(sqlText, parameters);
			return sourceDataSet.Tables[0];
		}

		private IQueryable<Conflict> GetConflictsInternal(NetworkObject networkObject)
		{
			// Conflicts where the given network object is one of the participants, left as a query
			// so callers can compose further filters.
			return Query<Conflict>().Where(c => c.Participants.Contains(networkObject));
		}

		/// <summary>
		/// The stored procedure is called through Dapper on the session's connection, bypassing
		/// NHibernate mapping. Rows are mapped to CoordinatorDto and then upcast to NetworkNodeDto.
		/// </summary>
		private List<NetworkNodeDto> GetCoordinatorNodesInAppliedTaskList(string convertedAppliedTaskCodes,
			bool isRegistered, bool considerAllTasks)
		{
            var sqlString = @"exec [Ncc].[usp_GetCoordinatorsInAppliedTaskList] @taskCodeString, @isRegistered, @considerAllTasks";

			var result = 
				unitOfWork.GetConnection().Query<CoordinatorDto>(sqlString,
					new
						{
							taskCodeString = convertedAppliedTaskCodes,
							isRegistered = isRegistered,
							considerAllTasks = considerAllTasks
						}).ToList();

			return result.Cast<NetworkNodeDto>().ToList();
		}

		/// <summary>
		/// Builds the row shape for a role-license table-valued parameter, so column order must
		/// match the values in Rows.Add. When a license has no LicenseObjectAttributes, only Code
		/// and MaxInstallations are filled. A null input returns an empty table that still has all
		/// six columns.
		/// </summary>
		private DataTable GetDataTableForRoleLicenseCount(IEnumerable<RoleLicenseInfo> roleLicenseCount)
		{
			var dataTable = new DataTable();
			dataTable.Columns.Add(new DataColumn("Code", typeof(int)));
			dataTable.Columns.Add(new DataColumn("MaxInstallations", typeof(int)));
			dataTable.Columns.Add(new DataColumn("MaxVersion", typeof(string)));
			dataTable.Columns.Add(new DataColumn("ActivationDate", typeof(DateTime)));
			dataTable.Columns.Add(new DataColumn("ExpirationDate", typeof(DateTime)));
			dataTable.Columns.Add(new DataColumn("LicenseObjectId", typeof(string)));

			if (roleLicenseCount != null)
			{
				foreach (var roleLicenseInfo in roleLicenseCount)
				{
					bool attributesNotNull = roleLicenseInfo.LicenseObjectAttributes != null;
					dataTable.Rows.Add((int)roleLicenseInfo.AppliedTaskNumber,
					                   roleLicenseInfo.MaxInstallations,
					                   attributesNotNull ? roleLicenseInfo.LicenseObjectAttributes.MaxVersion : null,
					                   attributesNotNull ? roleLicenseInfo.LicenseObjectAttributes.ActivationDate : null,
					                   attributesNotNull ? roleLicenseInfo.LicenseObjectAttributes.ExpirationDate : null,
					                   attributesNotNull ? roleLicenseInfo.LicenseObjectAttributes.LicenseObjectId : null);
				}
			}

			return dataTable;
		}

		/// <summary>
		/// Same as the coordinator variant, but calls the endpoint procedure and maps rows to
		/// EndpointDto before the upcast.
		/// </summary>
		private List<NetworkNodeDto> GetEndpointNodesInAppliedTaskList(string convertedAppliedTaskCodes, bool isRegistered, bool considerAllTasks)
		{
            var sqlString = @"exec [Ncc].[usp_GetEndpointsInAppliedTaskList] @taskCodeString, @isRegistered, @considerAllTasks";

			var result =
                unitOfWork.GetConnection().Query<EndpointDto>(sqlString,
					new
						{
							taskCodeString = convertedAppliedTaskCodes,
							isRegistered = isRegistered,
							considerAllTasks = considerAllTasks
						}).ToList();

			return result.Cast<NetworkNodeDto>().ToList();
		}

		#endregion
	}
}
