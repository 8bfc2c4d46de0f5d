namespace Lantevan.WinNcc.UICommon.DataLoaders
{
    using System.Collections.Generic;
    using Contracts.Dto;
    using Contracts.QueryObjects;
    using UICommon.Collections;

    /// <summary>
    /// Data loader for pages of not linked users collection.
    /// </summary>
    public class UserLinksWithNetworkSelectionDataLoader : QueryObjectDataLoader<UserUserLinkDto, QueryObject>
    {
        /// <summary>
        /// Id of the user, for whom links are looked.
        /// </summary>
        private readonly int sourceId;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserLinksWithNetworkSelectionDataLoader"/> class.
        /// </summary>
        /// <param name="sourceId">Id of the user, for whom links are looked.</param>
        /// <param name="queryObject">The query object.</param>
        public UserLinksWithNetworkSelectionDataLoader(int sourceId, QueryObject queryObject)
        {
            this.Query = queryObject;
            this.sourceId = sourceId;
        }

        /// <summary>
        /// Returns user links.
        /// </summary>
        /// <param name="pageNumber">Zero-based index of the range to gets..</param>
        /// <param name="pageSize">Size of the page to get.</param>
        /// <returns>Not linked users.</returns>
        public override IEnumerable<UserUserLinkDto> GetObjects(int pageNumber, int pageSize)
        {
            IEnumerable<int> networks = new List<int>();
            string filterByUserName = string.Empty;

            if (this.Query.Filters.Contains("Network"))
            {
                // A filter value of another type becomes null rather than throwing.
                networks = this.Query.Filters["Network"] as IEnumerable<int>;
            }

            if (this.Query.Filters.Contains("Name"))
            {
                filterByUserName = this.Query.Filters["Name"].ToString();
            }

            // Links are looked up for the user id given to the constructor, not a query source id;
            // pages are sent one-based.
            return this.Service.GetUserLinksByFilter(this.sourceId, networks, filterByUserName, pageNumber + 1, pageSize);
        }
    }
}
