/*
 * Applies a link query to an NHibernate criteria by fetching its translator from
 * QueryLinkTranslatorMapper; any other query passes through unchanged.
 */
namespace Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors
{
    using global::NHibernate;

    using Contracts.QueryObjects;
    using Edm.NHibernate.QueryObjectProcessors.Links;

    public sealed class QueryLinkObjectProcessor2 : IQueryObjectProcessor2
    {
        private readonly QueryLinkObject queryLink;

        public QueryLinkObjectProcessor2(QueryObject query)
        {
            // The as cast leaves queryLink null for non-link queries, which Process treats as
            // nothing to apply.
            queryLink = query as QueryLinkObject;
        }

        public ICriteria Process(ICriteria criteria, UnitOfWork unitOfWork)
        {
            if (queryLink == null)
            {
                return criteria;
            }

            var translator = QueryLinkTranslatorMapper.GetTranslator(queryLink);

            return translator.Apply(criteria, queryLink);
        }
    }
}
