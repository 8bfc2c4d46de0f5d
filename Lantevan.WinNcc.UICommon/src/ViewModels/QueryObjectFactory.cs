/*
 * Builds query objects for network groups: two link queries that start from a given network node
 * and are limited to one network, and one plain query over all network groups. Each of the three
 * excludes groups whose InnerNetworkIdentifier equals 0.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels
{
    using Contracts;
    using Contracts.Enumerations;
    using Contracts.QueryObjects;

    public static class QueryObjectFactory
    {
        public static QueryLinkObject GetQueryLinkObjectForLinkedNetworkGroups(int networkNodeId, int networkId)
        {
            var entity = new QueryLinkObject
                             {
                                 SourceType = DomainModel.NetworkNode,
                                 TargetType = DomainModel.NetworkGroup,
                                 AssociationType = CrossType.NetworkGroupNodeLink,
                                 IsLinked = true,
                                 SourceId = networkNodeId
                             };

            entity.Filters.SetProperty("InnerNetworkIdentifier", 0, FilterOperator.NotEquals);
            // Unlike the sibling method, the Network filter is set through the indexer with no
            // explicit operator, and the query also fixes AssociationType to the group-node link.
            entity.Filters["Network"] = networkId;

            return entity;
        }

        public static QueryLinkObject GetQueryLinkObjectForNetworkGroups(int networkNodeId, int networkId)
        {
            var entity = new QueryLinkObject
            {
                SourceType = DomainModel.NetworkNode,
                TargetType = DomainModel.NetworkGroup,
                IsLinked = true,
                SourceId = networkNodeId
            };

            entity.Filters.SetProperty("InnerNetworkIdentifier", 0, FilterOperator.NotEquals);
            // Here the network is matched with an explicit Equals operator, and the initializer
            // above sets no AssociationType.
            entity.Filters.SetProperty("Network", networkId, FilterOperator.Equals);

            return entity;
        }

        public static QueryObject GetQueryObjectForNetworkGroups()
        {
            var entity = new QueryObject
            {
                TargetType = DomainModel.NetworkGroup,
                IsDeepLoad = false,
            };
            entity.Filters.SetProperty("InnerNetworkIdentifier", 0, FilterOperator.NotEquals);

            return entity;
        }
    }
}
