/*
 * Serves an in-memory node list as one unpaged page, with an optional case-insensitive substring
 * match on Name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.Collections;

namespace Lantevan.WinNcc.UICommon.ViewModels.ApplicationTaskViewModels.AppliedTaskRegistration
{
    public class NetworkNodesFromAppliedTaskRegistrationDataLoader : DataLoader<NetworkNodeDto>
    {
        private readonly IEnumerable<NetworkNodeDto> itemsToGet;

        public NetworkNodesFromAppliedTaskRegistrationDataLoader(IEnumerable<NetworkNodeDto> itemsToGet)
        {
            this.itemsToGet = itemsToGet;
        }

        public override IEnumerable<NetworkNodeDto> GetObjects(int pageNumber = 0, int pageSize = 0)
        {
            // Every page after the first returns null, because the whole list comes back on page
            // 0.
            if (pageNumber > 0)
            {
                return null;
            }

            var objects = itemsToGet;

            // A blank or whitespace filter returns the list itself, not a filtered copy.
            return string.IsNullOrWhiteSpace(Filter) ? objects : objects.Where(n => n.Name.IndexOf(Filter, StringComparison.OrdinalIgnoreCase) != -1);
        }
    }
}
