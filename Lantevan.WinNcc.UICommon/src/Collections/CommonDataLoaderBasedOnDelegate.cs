/*
 * Serves a one-page data loader whose items come from a replaceable delegate, optionally narrowed
 * to items whose Name contains Filter, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.UICommon.Collections
{
    public class CommonDataLoaderBasedOnDelegate<T>: DataLoader<T> where T: NamedDto 
    {
        public CommonDataLoaderBasedOnDelegate()
        {
            // The default delegate yields an empty list, so GetObjects and HasAnyObject work
            // before a real source is assigned.
            InnerDelegate = () => new List<T>();
        }

        public Func<IEnumerable<T>> InnerDelegate { get; set; }

        public override IEnumerable<T> GetObjects(int pageNumber = 0, int pageSize = 0)
        {
            if(pageNumber == 0)
            {
                // The delegate is invoked again on every page-0 request, so each call sees the
                // source's current contents.
                var result = InnerDelegate();
                
                if(!string.IsNullOrWhiteSpace(this.Filter))
                {
                    return result.Where(n => n.Name.IndexOf(this.Filter, StringComparison.OrdinalIgnoreCase) != -1);   
                }

                return result;
            }

            return null;
        }

        /// <summary>
        /// Проверяет есть ли объекты для этого фильра.
        /// </summary>
        /// <returns>True - загрузчик содержит объекты. </returns>
        public bool HasAnyObject()
        {
            // Calls GetObjects with its defaults (page 0), so the delegate runs and Filter
            // applies; Count() enumerates the whole result.
            return this.GetObjects().Count() > 0;
        }

    }
}
