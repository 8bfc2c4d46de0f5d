/*
 * Private helpers of the partial EntityRepository that read network nodes and related domain
 * objects. Nodes chosen for software updates come from stored procedures run through Dapper on the
 * unit of work's connection: a node-type switch calls one or more per-type procedures with one
 * shared task-code string. Other lookups go through the NHibernate session with QueryOver, LINQ or
 * Criteria. Batcher splits a long id list into portions and joins the results of a query run once
 * per portion.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Linq;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Wrapper над сущностями доменной модели, позволяет выполнять нативные запросы к хранилишу (а точнее для перехвата ошибок системы)
    /// </summary>
    public partial class EntityRepository : IEntityRepository, IDisposable
    {
        /// <summary>
        /// Static, so one cache is shared by every repository instance; ConcurrentDictionary keeps
        /// concurrent key lookups and inserts consistent.
        /// </summary>
        private static readonly ConcurrentDictionary<AppliedTaskGroup, HashSet<AppliedTaskNumber>> AppliedTaskGroupCache = new ConcurrentDictionary<AppliedTaskGroup, HashSet<AppliedTaskNumber>>();
        /// <summary>Major версия EDM</summary>
        public static readonly int MajorEdmVersion = 218;
        /// <summary>Minor версия EDM</summary>
        public static readonly int MinorEdmVersion = 27;

        private NetworkNodeDto GetNetworkNodeDto(DataRow row)
        {
            // A NodeType of 1 gives a WorkstationDto and any other value gives a CoordinatorDto.
            // The int casts throw if a column holds DBNull, while Name and Description become an
            // empty string in that case.
            if ((int)row["NodeType"] == 1)
            {
                return new WorkstationDto { Id = (int)row["NetworkNodeID"], Name = row["Name"].ToString(), NetworkId = (int)row["NetworkId"], InnerNetworkIdentifier = (int)row["InnerNetworkIdentifier"], Description = row["Description"].ToString() };
            }
            return new CoordinatorDto { Id = (int)row["NetworkNodeID"], Name = row["Name"].ToString(), NetworkId = (int)row["NetworkId"], InnerNetworkIdentifier = (int)row["InnerNetworkIdentifier"], Description = row["Description"].ToString() };
        }

        private List<NetworkNodeDto> GetNetworkNodesForSoftwareUpdateByStoredProcedure(IEnumerable<int> appliedTaskCodes, bool isRegistered, SoftwareUpdateNetworkNodeType networkNodeType, bool considerAllTasks = false)
        {
            // Null task codes become an empty string, so the procedures still get a value for
            // @taskCodeString.
            string convertedAppliedTaskCodes = appliedTaskCodes != null ? ConvertAppliedTaskCodesToString(appliedTaskCodes) : string.Empty;
            switch (networkNodeType)
            {
                case SoftwareUpdateNetworkNodeType.Workstation:
                    return GetWorkstationNodesInAppliedTaskList(convertedAppliedTaskCodes, isRegistered, considerAllTasks);
                case SoftwareUpdateNetworkNodeType.Coordinator:
                    return GetCoordinatorNodesInAppliedTaskList(convertedAppliedTaskCodes, isRegistered, considerAllTasks);
                case SoftwareUpdateNetworkNodeType.Endpoint:
                    return GetEndpointNodesInAppliedTaskList(convertedAppliedTaskCodes, isRegistered, considerAllTasks);
                case SoftwareUpdateNetworkNodeType.Any:
                    {
                        var workstations = GetWorkstationNodesInAppliedTaskList(convertedAppliedTaskCodes, isRegistered, considerAllTasks);
                        var coordinators = GetCoordinatorNodesInAppliedTaskList(convertedAppliedTaskCodes, isRegistered, considerAllTasks);
                        var endpoints = GetEndpointNodesInAppliedTaskList(convertedAppliedTaskCodes, isRegistered, considerAllTasks);
                        // The combined result reuses the coordinator list, so the order is
                        // coordinators, then workstations, then endpoints.
                        coordinators.AddRange(workstations);
                        coordinators.AddRange(endpoints);
                        return coordinators;
                    }
                // Any node type the switch does not name gives an empty list rather than an error.
                default:
                    return new List<NetworkNodeDto>();
            }
        }

        private List<T> GetNetworkObjectByIds<T>(ICollection networkNodeIds) where T : DomainObject
        {
            // The collection is sent as an SQL IN list. ToList copies NHibernate's IList into a
            // List<T> for the declared return type.
            return unitOfWork.Session.QueryOver<T>().WhereRestrictionOn(x => x.Id).IsIn(networkNodeIds).List().ToList();
        }

        /// <summary>
        /// список объектов, расположеных в сети и имеющих задание
        /// </summary>
        /// <param name="networkNumber">номер сети</param>
        /// <param name="appliedTask">номер задания</param>
        private IEnumerable<NetworkNode> GetNodeInNetworkWithAppliedTask(int networkNumber, AppliedTaskNumber appliedTask)
        {
            // ToArray runs the query at once, so the result does not depend on the session staying
            // open after the call returns.
            return Query<NetworkNode>().Where(x => x.AppliedTaskRegistrations.Any(atr => atr.AppliedTask.Code == appliedTask)).Where(x => x.NetworkNumber == networkNumber).ToArray();
        }

        private IList<AppliedTask> GetPolicyManagerAppliedTasks()
        {
            // The Criteria API names the property as the string "Code" and compares it with the
            // enum's int value.
            return unitOfWork.CreateCriteria<AppliedTask>().Add(Restrictions.Eq("Code", (int)AppliedTaskNumber.PolicyManager)).List<AppliedTask>();
        }

        private List<PreviousCoordinator> GetPreviousCoordinatorByWorkstationIds(List<int> workstationIds)
        {
            // NHibernate LINQ turns Contains into an SQL IN with one parameter per id.
            return Query<PreviousCoordinator>().Where(x => workstationIds.Contains(x.Id)).ToList();
        }

        private List<NetworkNodeDto> GetWorkstationNodesInAppliedTaskList(string convertedAppliedTaskCodes, bool isRegistered, bool considerAllTasks = false)
        {
            // The exec arguments are positional, so they must follow the procedure's parameter
            // order. Dapper maps the result columns to WorkstationDto properties by name, and
            // ToList<NetworkNodeDto> widens each item to the base type.
            return unitOfWork.GetConnection().Query<WorkstationDto>("exec [Ncc].[usp_GetWorkstationsInAppliedTaskList] @taskCodeString, @isRegistered, @considerAllTasks", new { taskCodeString = convertedAppliedTaskCodes, isRegistered = isRegistered, considerAllTasks = considerAllTasks }).ToList<NetworkNodeDto>();
        }

        /// <summary>
        /// Отфильтровать запрещённые объекты, принадлежащие коллективам
        /// </summary>
        /// <param name="ids">идентификаторы объектов коллективов, которые необходимо проверить на запрещённость</param>
        /// <returns>запрещённые объекты коллективов</returns>
        private List<ForbiddenCollective> GetForbiddenCollectives(List<int> ids)
        {
            // Only entries with Enabled set are returned.
            return Query<ForbiddenCollective>().Where(x => ids.Contains(x.CollectiveTypeIdentifier)).Where(x => x.Enabled).ToList();
        }

        /// <summary>
        /// Отфильтровать запрещённые объекты, принадлежащие узлам сети
        /// </summary>
        /// <param name="batch">порция идентификаторов узлов сети, которые следует проверить на запрещённость</param>
        /// <returns>список запрещённых объектов</returns>
        private List<NetworkGroup> GetForbiddenNodes(List<int> batch)
        {
            // Returns every NetworkGroup linked to the matched nodes. There is no Distinct, so a
            // group shared by several nodes appears once for each of them.
            return unitOfWork.Session.Query<NetworkNode>().Where(nn => batch.Contains(nn.Id)).SelectMany(nn => nn.NetworkGroups).ToList();
        }

        /// <summary>
        /// Отфильтровать запрещённые сети
        /// </summary>
        /// <param name="ids">список идентификаторов объектов, которые следует проверить на запрещённость</param>
        /// <returns>список запрещённых сетей</returns>
        private List<Network> GetForbiddenNetwork(List<int> ids)
        {
            // A network counts as forbidden when it has no export or its export is not Processed.
            // Distinct removes repeats when several objects export the same network.
            return Query<NetworkObject>().Where(nobj => ids.Contains(nobj.Id)).SelectMany(nobj => nobj.ExportedNetworks).Where(n => n.Export == null || n.Export.ExportStatus != ExportStatus.Processed).Distinct().ToList();
        }

        /// <summary>
        /// Выполняет запрос порциями, чтобы не превышать ограничения на размер списка параметров
        /// </summary>
        private sealed class Batcher<T>
        {
            private readonly int batchSize;
            private readonly List<T> items;

            /// <summary>
            /// The default portion size is 500 items; the list is kept by reference, not copied.
            /// </summary>
            public Batcher(List<T> items, int batchSize = 500)
            {
                this.batchSize = batchSize;
                this.items = items;
            }

            public List<TResult> Query<TResult>(Func<List<T>, List<TResult>> query)
            {
                var result = new List<TResult>();
                // With 1200 items and size 500, offsets 0, 500 and 1000 give portions of 500, 500
                // and 200, so the query runs three times. An empty list runs it zero times and
                // returns an empty result.
                for (int offset = 0; offset < items.Count; offset += batchSize)
                {
                    var portion = items.Skip(offset).Take(batchSize).ToList();
                    // Results are appended in portion order, so their order follows the order of
                    // the input ids.
                    result.AddRange(query(portion));
                }
                return result;
            }
        }
    }
}
