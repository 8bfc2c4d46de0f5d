/*
 * Adds optional ordering and paging to the criteria. PageNumber counts from zero: with page 2 and
 * size 50, the query starts at row 100 and returns at most 50 rows. A PageSize of 0 makes the
 * start index 0 too, so neither offset nor limit is set.
 */
using System;
using System.Linq;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Edm.QueryObjectProcessors;
using NHibernate;
using NHibernate.Criterion;

namespace Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors
{
    public class QueryObjectPagingAndSortingProcessor2 : IQueryObjectProcessor2
    {
        private readonly QueryObject query;
        private readonly QueryObjectOption queryObjectOption;

		public QueryObjectPagingAndSortingProcessor2(QueryObject query, QueryObjectOption queryOption)
        {
            this.query = query;
            this.queryObjectOption = queryOption;
        }

		public ICriteria Process(ICriteria criteria, UnitOfWork unitOfWork)
        {
            var orderedCriteria = ApplyOrderBy(criteria);
            var startIndex = query.PageNumber * query.PageSize;
			if (startIndex > 0)
				orderedCriteria.SetFirstResult(startIndex);
			if (query.PageSize > 0)
				orderedCriteria.SetMaxResults(query.PageSize);
			return orderedCriteria;
        }
  
		private ICriteria ApplyOrderBy(ICriteria filteredCriteria)
        {
			// Count queries get no ORDER BY, and an empty OrderBy leaves the order unset.
			// IsAcsSort chooses ascending when true.
			if (!String.IsNullOrEmpty(query.OrderBy) && this.queryObjectOption != QueryObjectOption.GetAmountOfObjects)
				filteredCriteria.AddOrder(new Order(query.OrderBy, query.IsAcsSort));
		    return filteredCriteria;
        }
    }
}
