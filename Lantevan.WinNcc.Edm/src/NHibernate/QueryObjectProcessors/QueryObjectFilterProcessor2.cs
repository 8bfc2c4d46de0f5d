/*
 * Builds the root criteria for the query's target entity under the alias "target", then adds the
 * query's filter tree to it as one criterion. A filter's restrictions come from those property
 * translators of the target domain model whose IsSatisfies accepts the filter. These restrictions,
 * plus one criterion per sub-filter, are joined with AND or OR according to UseOrLink and wrapped
 * in NOT when UseNot is set.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors.PropertyTranslators;
using NHibernate;
using NHibernate.Criterion;

namespace Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors
{
    public sealed class QueryObjectFilterProcessor2 : IQueryObjectProcessor2
    {
        private readonly QueryObject query;

        public QueryObjectFilterProcessor2(QueryObject query)
        {
            this.query = query;
        }

		public ICriteria Process(ICriteria criteria, UnitOfWork unitOfWork)
        {
            // The incoming criteria is discarded and a new one is created here, which is why this
            // processor has to run first in the chain.
            var domainModelTarget = (DomainModel)query.TargetType;
            var entityType = DomainModelMapper2.GetEntityType(domainModelTarget);
            criteria = unitOfWork.CreateCriteria(entityType, "target");

            return ApplyFilter(criteria, query.Filters);
        }

		private static ICriterion ApplyNotFilter(Filter filter, ICriterion criterion)
        {
            if (filter.UseNot)
                return Restrictions.Not(criterion);
            return criterion;
        }

		private static Junction ApplyUseOrLinkFilter(Filter filter, List<ICriterion> restrictions)
        {
			// UseOrLink false gives AND and true gives OR. For example, restrictions A and B with
			// UseOrLink and UseNot both set produce NOT (A OR B).
			var junctionCriterion = !filter.UseOrLink
				? (Junction)Restrictions.Conjunction()
				: Restrictions.Disjunction();

			restrictions.ForEach(x => junctionCriterion.Add(x));
            return junctionCriterion;
        }

		private ICriteria ApplyFilter(ICriteria criteria, Filter filter)
        {
            // An empty filter adds no restriction, so every row of the target entity matches.
            if (filter.IsEmpty())
                return criteria;
            var restriction = ApplyFilterWithSubFiltersRestrictions(criteria, filter);
            return criteria.Add(restriction);
        }

		/// <summary>
		/// Handles one level of nesting: a sub-filter contributes its own property restrictions,
		/// joined and negated by its own flags, and its SubFiltersList is not read.
		/// </summary>
		private ICriterion ApplyFilterRestrictions(ICriteria criteria, Filter filter)
        {
            var restrictions = ApplyPropertyRestrictions(criteria, filter);
            var junctionCriterion = ApplyUseOrLinkFilter(filter, restrictions);

            return ApplyNotFilter(filter, junctionCriterion);
        }

		private ICriterion ApplyFilterWithSubFiltersRestrictions(ICriteria criteria, Filter filter)
        {
            var restrictions = ApplyPropertyRestrictions(criteria, filter);

            foreach (var subFilter in filter.SubFiltersList)
                restrictions.Add(ApplyFilterRestrictions(criteria, subFilter));

            var junctionCriterion = ApplyUseOrLinkFilter(filter, restrictions);

            return ApplyNotFilter(filter, junctionCriterion);
        }

		private List<ICriterion> ApplyPropertyRestrictions(ICriteria criteria, Filter filter)
        {
			// Each matching translator turns the filter into one criterion, and the list keeps the
			// order of the translators.
			var restrictions = GetPropertyTranslators(filter).ConvertAll(x => x.Apply(criteria, filter));
			return restrictions;
        }

		private List<PropertyTranslator> GetPropertyTranslators(Filter filter)
        {
            var domainModelTarget = (DomainModel)query.TargetType;
            // Union drops duplicate translators and keeps domain translators ahead of virtual
            // ones.
            var propertyTranslators =
				DomainPropertyTranslatorMapper.GetTranslators(domainModelTarget)
					.Union(VirtualPropertyTranslatorMapper.GetTranslators(domainModelTarget))
					.Where(x => x.IsSatisfies(filter)).ToList();
            return propertyTranslators;
        }
    }
}
