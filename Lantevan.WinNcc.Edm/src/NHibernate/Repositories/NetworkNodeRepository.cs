/*
 * Reads and writes network nodes, the links between pairs of nodes, and network dictionaries
 * through the unit of work, using raw SQL, stored procedures and NHibernate QueryOver. Several
 * stored procedures return only node ids, and GetNetworkNodesByListOfIds turns those ids into
 * entities by handing them to Batcher in batches of 500, with GetByListOfIds as the per-batch
 * query. Node links are treated as unordered pairs: the SQL lookup and the in-memory search both
 * accept the two nodes in either order. A status argument that is null is sent to the procedures
 * as -1.
 */
using System.Collections;
using System.Linq;
using System.Linq.Expressions;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Core.Batchers;
using NHibernate;
using NHibernate.Criterion.Lambda;
using NHibernate.Transform;
using System.Collections.Generic;

namespace Lantevan.WinNcc.Edm.NHibernate.Repositories
{
    public class NetworkNodeRepository : Repository<NetworkNode>
    {
        public NetworkNodeRepository(UnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }

        public void Delete(NetworkDictionary dictionary)
        {
            UnitOfWork.Delete(dictionary);
        }

        public IEnumerable<NetworkDictionary> GetAllDictionaries()
        {
            return UnitOfWork.Query<NetworkDictionary>();
        }

        public IEnumerable<CommonNetworkDictionary> GetCommonDictionaries()
        {
            return UnitOfWork.Query<CommonNetworkDictionary>();
        }

        /// <summary>
        /// Returns the id of the stored link row between the two nodes, or null when the table
        /// holds none; only the database is consulted, never unsaved links.
        /// </summary>
        public int? GetNetworkNodeLinkId(NetworkNode firstNode, NetworkNode secondNode)
        {
            // Each parameter appears twice so that either stored direction matches; for nodes 7
            // and 9, a row stored as (9, 7) is found just as (7, 9) would be.
            var sql = string.Format(
                "SELECT link.ID FROM Ncc.NetworkNode_NetworkNode link " +
                "WHERE ((link.NetworkNode1ID = :FirstNodeId AND link.NetworkNode2ID = :SecondNodeId) OR (link.NetworkNode1ID = :SecondNodeId AND link.NetworkNode2ID = :FirstNodeId))");
            int? result = UnitOfWork.CreateSqlQuery(sql)
                .SetParameter("FirstNodeId", firstNode.Id)
                .SetParameter("SecondNodeId", secondNode.Id)
                .UniqueResult<int?>();
            return result;
        }

        public List<NetworkNode> GetNetworkNodesByListOfIds(IEnumerable<int> listOfIds)
        {
            // Ids are passed in batches of at most 500 to GetByListOfIds, so no single IN clause
            // has to hold the whole list; ids with no node simply yield nothing.
            var result = Batcher.For(listOfIds, 500).Query<NetworkNode>(GetByListOfIds);
            return result;
        }

        public IEnumerable<NetworkNode> GetNetworkNodesFromOwnNetworkLinkedWithNetworkNode(
            int networkNodeId,
            KeyInformationStatus? dictionaryStatusId)
        {
            // The procedure parameter is an int, so a missing status is sent as -1; otherwise the
            // enum's integer value is sent.
            int dictionaryStatusIdValue = dictionaryStatusId != null ? (int) dictionaryStatusId : -1;
            IList<int> netowkNodesIds =
                UnitOfWork.CreateSqlQuery(
                        "exec [Ncc].[usp_GetNetworkNodesIdsFromOwnNetworkLinkedWithNetworkNode] @NetworkNodeId = :NetworkNodeId, @DictionaryStatusID = :DictionaryStatusID")
                    .SetParameter("NetworkNodeId", networkNodeId)
                    .SetParameter("DictionaryStatusID", dictionaryStatusIdValue)
                    .List<int>();
            // The procedure supplies only ids; the entities come from the batched query.
            return GetNetworkNodesByListOfIds(netowkNodesIds);
        }

        /// <summary>
        /// Возвращает список узлов, являющихся сборниками и следующих принципу:
        /// 1) лежат в ССОП
        /// 2) связаны со сборником collectiveId
        /// </summary>
        /// <param name="collectiveId">Сборник</param>
        /// <param name="keySetStatusId">Статус связок</param>
        /// <param name="dictionaryStatusId">Сатус ключевоков сборников</param>
        public IEnumerable<NetworkNode> GetNetworkNodesFromOwnNetworkOfCollectivesLinkedWithCollective(int collectiveId,
            KeyInformationStatus? keySetStatusId = null, KeyInformationStatus? dictionaryStatusId = null)
        {
            // Both optional statuses follow the same rule: null becomes -1, any other value
            // becomes its integer value.
            int keySetStatusIdValue = keySetStatusId != null ? (int) keySetStatusId : -1;
            int dictionaryStatusIdValue = dictionaryStatusId != null ? (int) dictionaryStatusId : -1;
            IList<int> netowkNodesIds =
                UnitOfWork.CreateSqlQuery(
                    "exec " +
                    "[Ncc].[usp_GetNetworkNodeIdsFromOwnNetworkOfCollectivesLinkedWithCollective] @CollectiveId = :CollectiveId," +
                    "@KeySetStatusID= :KeySetStatusID," +
                    "@DictionaryStatusID= :DictionaryStatusID")
                    .SetParameter("CollectiveId", collectiveId)
                    .SetParameter("KeySetStatusID", keySetStatusIdValue)
                    .SetParameter("DictionaryStatusID", dictionaryStatusIdValue)
                    .List<int>();
            return GetNetworkNodesByListOfIds(netowkNodesIds);
        }

        /// <summary>
        /// Consults the database only when both nodes carry a ChangeStamp. If either stamp is null,
        /// or the database has no link, it falls back to the first node's FreshLinks in either
        /// direction, and returns null if neither source has a link. Only firstNode's FreshLinks
        /// are searched, never secondNode's.
        /// </summary>
        public NetworkNodesLink GetNetworkNodesLink(NetworkNode firstNode, NetworkNode secondNode)
        {
            if (firstNode.ChangeStamp != null && secondNode.ChangeStamp != null)
            {
                int? linkIdOrNull = GetNetworkNodeLinkId(firstNode, secondNode);
                if (linkIdOrNull != null)
                {
                    return UnitOfWork.Get<NetworkNodesLink>(linkIdOrNull.Value);
                }
            }

            return firstNode.FreshLinks.FirstOrDefault(x => (x.FirstNetworkNode.Id == firstNode.Id && x.SecondNetworkNode.Id == secondNode.Id)
                                                            || (x.FirstNetworkNode.Id == secondNode.Id && x.SecondNetworkNode.Id == firstNode.Id));
        }

        /// <summary>
        /// Each procedure row is read by position: 0 is the first node id, 1 is the second node id,
        /// and 2 is the integer link status. The links are built as new objects with
        /// TechnicalLinkReasons.None rather than loaded, and a row whose node cannot be found by
        /// GetById is dropped.
        /// </summary>
        public NetworkNodesLink[] GetProposedNetworkNodeLinkStatusesForUserNodeRelation(int userId, int nodeId, bool shouldDelete = false)
        {
            var userNodeLinkStatuses =
                UnitOfWork.CreateSqlQuery("exec [Ncc].[usp_GetProposedNetworkNodeLinkStatusesForUserNodeRelation] @UserId = :UserId, @NodeId = :NodeId, @ShouldDelete = :ShouldDelete")
                    .SetParameter("UserId", userId)
                    .SetParameter("NodeId", nodeId)
                    .SetParameter("ShouldDelete", shouldDelete)
                    .List<object[]>();


            var links = new List<NetworkNodesLink>();

            foreach (var userLinkStatus in userNodeLinkStatuses)
            {
                var firstNode = GetById<NetworkNode>((int) userLinkStatus[0]);
                var secondNode = GetById<NetworkNode>((int) userLinkStatus[1]);

                if (firstNode != null && secondNode != null)
                {
                    var link = new NetworkNodesLink((LinkStatus) (int) userLinkStatus[2], firstNode, secondNode, TechnicalLinkReasons.None);
                    links.Add(link);
                }
            }
            return links.ToArray();
        }

        /// <summary>
        /// Проверяет существование связи между заданными узлами
        /// </summary>
        public bool IsNetworkNodesLinked(NetworkNode node1, NetworkNode node2)
        {
            // Checks only the database table, unlike GetNetworkNodesLink, which also searches
            // FreshLinks, so a link held only in FreshLinks gives false here.
            return GetNetworkNodeLinkId(node1, node2) != null;
        }

        public void Save(CommonNetworkDictionary dictionary)
        {
            UnitOfWork.SaveOrUpdate(dictionary);
        }

        /// <summary>
        /// Возвращает группы узлов, в которые входят заданные узлы (по одному разу каждую).
        /// Callback for Batcher; each batch holds at most 500 ids.
        /// </summary>
        public List<NetworkGroup> GetNetworkGroupsOfNetworkNodes(List<int> batchOfIds)
        {
            // node is only an alias target for the join expression, and its value is never read.
            NetworkNode node = null;
            return UnitOfWork.Session.QueryOver<NetworkGroup>()
                .JoinAlias(x => x.NetworkNodes, () => node)
                .WhereRestrictionOn(() => node.Id).IsIn(batchOfIds)
                .TransformUsing(Transformers.DistinctRootEntity)
                .List()
                .ToList();
        }

        /// <summary>
        /// Per-batch query for GetNetworkNodesByListOfIds that loads the nodes whose Id is in the
        /// batch.
        /// </summary>
        private IEnumerable<NetworkNode> GetByListOfIds(List<int> batchOfIds)
        {
            var result = UnitOfWork.Session.QueryOver<NetworkNode>()
                .WhereRestrictionOn(x => x.Id).IsIn(batchOfIds)
                .List();
            return result;
        }

        /// <summary>
        /// Builds candidate node links for a proposed link between a user and a division from
        /// procedure rows. The status defaults to EnabledInOwnNetwork, can be sent as null, and
        /// linkId defaults to 0.
        /// </summary>
        internal NetworkNodesLink[] GetPossibleNetworkNodeLinksForProposedUsersLink(
            int userId,
            int divisionId,
            LinkStatus? linkStatusId = LinkStatus.EnabledInOwnNetwork,
            int linkId = 0)
        {
            var links = new List<NetworkNodesLink>();
            var query = UnitOfWork.CreateSqlQuery("exec [Ncc].[usp_GetPossibleNetworkNodeLinksWithStatusesForNewUsersLink] @Id1 = :Id1, @Id2 = :Id2, @LinkStatusId = :LinkStatusId, @LinkId = :LinkId")
                               .SetParameter("Id1", userId)
                               .SetParameter("Id2", divisionId)
                               .SetParameter("LinkStatusId", (int?)linkStatusId)
                               .SetParameter("LinkId", linkId)
                               .SetResultTransformer(Transformers.AliasToEntityMap);
            IList<Hashtable> results = query.List<Hashtable>();
            foreach (Hashtable result in results)
            {
                // The links are new objects with TechnicalLinkReasons.None and the status taken
                // directly from the row; the two endpoints come from LoadById with the Id1 and Id2
                // values.
                var link = new NetworkNodesLink(
                    (LinkStatus)result["LinkStatusId"],
                    LoadById((int)result["Id1"]),
                    LoadById((int)result["Id2"]),
                    TechnicalLinkReasons.None);
                links.Add(link);
            }
            return links.ToArray();
        }
    }
}
