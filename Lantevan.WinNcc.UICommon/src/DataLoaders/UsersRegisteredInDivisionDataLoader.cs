namespace Lantevan.WinNcc.UICommon.DataLoaders
{
    using System.Collections.Generic;
    using System.Linq;
    using Contracts.Dto;
    using Contracts.QueryObjects;
    using UICommon.Collections;

    /// <summary>
    /// Data loader for pages of user-division registration collection.
    /// </summary>
    /// <remarks>
    /// Retrieves users registered in divisions, assigned to source division. Users are user-division registrations.
    /// </remarks>
    public class UsersRegisteredInDivisionDataLoader : QueryObjectDataLoader<UserDivisionRegistrationDto, QueryObject>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UsersRegisteredInDivisionDataLoader"/> class.
        /// </summary>
        /// <param name="queryObject">The query object.</param>
        public UsersRegisteredInDivisionDataLoader(QueryObject queryObject)
        {
            this.Query = queryObject;
        }

        /// <summary>
        /// Gets users registered in divisions, assigned to source network.
        /// </summary>
        /// <param name="pageNumber">Zero-based index of the range to gets..</param>
        /// <param name="pageSize">Size of the page to gets.</param>
        /// <returns>List of selectable users.</returns>
        public override IEnumerable<UserDivisionRegistrationDto> GetObjects(int pageNumber, int pageSize)
        {
            // Missing filters stay null or empty; the service is expected to treat those as "no
            // filter".
            int? divisionIdFilter = null;
            int? userIdFilter = null;
            string userNameFilter = string.Empty;
            string networkName = string.Empty;
            if (this.Query.Filters.Contains("Division"))
            {
                // Unboxing to int throws InvalidCastException if the filter holds another numeric
                // type.
                divisionIdFilter = (int)this.Query.Filters["Division"];
            }

            if (this.Query.Filters.Contains("User"))
            {
                userIdFilter = (int)this.Query.Filters["User"];
            }

            if (this.Query.Filters.Contains("UserName"))
            {
                userNameFilter = (string)this.Query.Filters["UserName"];
            }

            if (this.Query.Filters.Contains("DivisionName"))
            {
                // The "DivisionName" filter is passed as the network name argument.
                networkName = (string)this.Query.Filters["DivisionName"];
            }

            // The page number is passed unchanged as zero-based, unlike the other loaders, which
            // add 1.
            return this.Service.GetUsersRegisteredInDivision(
                divisionIdFilter,
                userIdFilter,
                networkName,
                userNameFilter,
                pageNumber,
                pageSize);
        }
    }
}
