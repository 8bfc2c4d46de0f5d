namespace Lantevan.WinNcc.UICommon.DataLoaders
{
    using System.Collections.Generic;
    using Contracts.Dto;
    using Contracts.QueryObjects;
    using UICommon.Collections;

    /// <summary>
    /// Data loader for pages of not linked users collection.
    /// </summary>
    public class NotLinkedUsersWithNetworkSelectionDataLoader : QueryObjectDataLoader<UserDto, QueryLinkObject>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NotLinkedUsersWithNetworkSelectionDataLoader"/> class.
        /// </summary>
        /// <param name="queryObject">The query object.</param>
        public NotLinkedUsersWithNetworkSelectionDataLoader(QueryLinkObject queryObject)
        {
            this.Query = queryObject;
        }

        /// <summary>
        /// Returns not linked users.
        /// </summary>
        /// <param name="pageNumber">Zero-based index of the range to gets..</param>
        /// <param name="pageSize">Size of the page to get.</param>
        /// <returns>Not linked users.</returns>
        public override IEnumerable<UserDto> GetObjects(int pageNumber, int pageSize)
        {
            IEnumerable<int> networks = new List<int>();
            string filterByUserName = string.Empty;

            if (this.Query.Filters.Contains("Network"))
            {
                // The "as" cast yields null when the filter value is not an IEnumerable<int>, and
                // null is passed to the service.
                networks = this.Query.Filters["Network"] as IEnumerable<int>;
            }

            if (this.Query.Filters.Contains("Name"))
            {
                filterByUserName = this.Query.Filters["Name"].ToString();
            }

            // The service takes one-based pages, so the loader's zero-based page 0 is sent as 1.
            return this.Service.GetNotLinkedUsersByFilter(this.Query.SourceId, networks, filterByUserName, pageNumber + 1, pageSize);
        }
    }
}
