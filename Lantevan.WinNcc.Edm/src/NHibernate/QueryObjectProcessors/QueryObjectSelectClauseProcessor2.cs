/*
 * Sets the criteria's projection from the query option: a count of ids, the ids alone, or no
 * projection for entity-object queries, which then return the mapped objects. The query argument
 * is not used.
 */
using System;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.QueryObjectProcessors;
using NHibernate;
using NHibernate.Criterion;

namespace Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors
{
    public class QueryObjectSelectClauseProcessor2 : IQueryObjectProcessor2
    {
        private readonly QueryObjectOption queryOption;
        public QueryObjectSelectClauseProcessor2(QueryObject query, QueryObjectOption queryOption)
        {
			this.queryOption = queryOption;
        }

		public ICriteria Process(ICriteria criteria, UnitOfWork unitOfWork)
        {
			switch (queryOption)
			{
				case QueryObjectOption.GetAmountOfObjects:
					criteria.SetProjection(Projections.Count(Projections.Id()));
					break;
				case QueryObjectOption.GetObjectIds:
					criteria.SetProjection(Projections.Id());
					break;
				default: break;
			}
			return criteria;
        }
    }
}
