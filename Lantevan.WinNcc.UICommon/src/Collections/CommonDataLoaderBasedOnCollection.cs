/*
 * Serves a fixed in-memory sequence as a one-page data loader, optionally narrowed to items whose
 * Name contains the loader's Filter text, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.UICommon.Collections
{
    public class CommonDataLoaderBasedOnCollection<T>: DataLoader<T> where T: NamedDto 
    {
        readonly IEnumerable<T> innerCollection;

        public CommonDataLoaderBasedOnCollection(IEnumerable<T> innerCollection)
        {
            this.innerCollection = innerCollection;
        }

        public override IEnumerable<T> GetObjects(int pageNumber, int pageSize)
        {
            // Only page 0 yields data and pageSize is ignored, so the whole sequence arrives as a
            // single page; any other page number gets null.
            if(pageNumber == 0)
            {
                var result = innerCollection;

                if(!string.IsNullOrWhiteSpace(this.Filter))
                {
                    // The filter is lazy and reads this.Filter when the caller enumerates, so a
                    // Filter changed after the call still applies.
                    return result.Where(n => n.Name.IndexOf(this.Filter, StringComparison.OrdinalIgnoreCase) != -1);
                }

                return result;
            }

            return null;
        }
    }
}
