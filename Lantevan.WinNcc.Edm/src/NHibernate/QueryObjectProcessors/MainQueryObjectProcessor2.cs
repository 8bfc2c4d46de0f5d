/*
 * Turns a QueryObject into an NHibernate criteria by passing it through a fixed chain of four
 * processors. The result is then run as a count, a list of ids or a list of EntityKeyObject. Each
 * public method returns zero or an empty list for an empty query without building a criteria.
 */
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Edm.QueryObjectProcessors;
using NHibernate;
using NHibernate.Criterion;

namespace Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors
{
    public sealed class MainQueryObjectProcessor2
    {
		private readonly UnitOfWork unitOfWork;

		public MainQueryObjectProcessor2(UnitOfWork unitOfWork)
		{
			this.unitOfWork = unitOfWork;
		}

		public int GetAmountOfObjects(QueryObject query)
		{
			if (query.IsEmpty)
				return 0;

			// UniqueResult<int> depends on the select-clause processor setting a count projection
			// for this option.
			return TranslateQuery(query, QueryObjectOption.GetAmountOfObjects).UniqueResult<int>();
		}

		public IList<EntityKeyObject> GetEntityObjects(QueryObject query)
		{
			if (query.IsEmpty)
				return new List<EntityKeyObject>();

			// Each batch goes through the whole processor chain separately. Its rows are appended
			// in batch order, and rows repeated across batches are not removed.
			if (query.IsBatchingRequired())
			{
				var batches = query.GetBatches();
				var result = new List<EntityKeyObject>();
				foreach (var batch in batches)
				{
					var batchResult = GetBatch(batch);
					result.AddRange(batchResult);
				}
				return result;
			}

			return GetBatch(query);
		}

		public IList<int> GetObjectIds(QueryObject query)
		{
			if (query.IsEmpty)
				return new List<int>();

			return TranslateQuery(query, QueryObjectOption.GetObjectIds).List<int>();
		}

		private IList<EntityKeyObject> GetBatch(QueryObject query)
		{
			return TranslateQuery(query, QueryObjectOption.GetEntityObjects).List<EntityKeyObject>();
        }

        /// <summary>
        /// Order matters. The filter processor ignores the criteria it receives and creates a new
        /// one, so it must be first. The select-clause processor comes last and sets the projection
        /// over everything built before it.
        /// </summary>
        private IEnumerable<IQueryObjectProcessor2> GetProcessorsChain(QueryObject query, QueryObjectOption queryOption)
        {
            var processorChain = new List<IQueryObjectProcessor2>
            {
                new QueryObjectFilterProcessor2(query),
                // Для обработки связывающих объектов, нужно вторым.
                new QueryLinkObjectProcessor2(query),
                new QueryObjectPagingAndSortingProcessor2(query, queryOption),
				new QueryObjectSelectClauseProcessor2(query, queryOption)
            };
            return processorChain;
        }

        private ICriteria TranslateQuery(QueryObject query, QueryObjectOption queryOption)
        {
            var processorChain = GetProcessorsChain(query, queryOption);
            // Starts as null; the first processor in the chain replaces it with a criteria created
            // from the unit of work.
            ICriteria criteria = null;

            foreach (var processor in processorChain)
				criteria = processor.Process(criteria, unitOfWork);
            // NHibernate takes this timeout in seconds, so the query may run for up to five
            // minutes.
            criteria.SetTimeout(300);
            return criteria;
        }
    }
}
