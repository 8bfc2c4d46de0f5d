/*
 * Adds to a criteria query an EXISTS subquery over TTarget, or NOT EXISTS when the query asks for
 * unlinked rows. For each named collection property, the subquery looks for the TTarget whose id
 * equals the outer row's id and joins that collection. It then requires an element of the
 * collection whose id is the query's SourceId. When two collection properties are given, their two
 * EXISTS conditions are ORed. GetKey identifies the translator by its source and target models
 * only.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

using Lantevan.WinNcc.Contracts.QueryObjects;

using NHibernate;
using NHibernate.Criterion;


namespace Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors.Links
{
    /// <summary>
    ///     Транслятор LinkPropertyTranslator для прямых связей сущностей типа "многие к одному/один ко многим"
    /// </summary>
    /// <typeparam name="TSource">
    ///     Тип сущности, выбираемой запросом.
    /// </typeparam>
    /// <typeparam name="TTarget">
    ///     Тип сущности, идентифицирующей запрос.
    /// </typeparam>
    public sealed class DirectLinkPropertyTranslator<TSource, TTarget> : LinkPropertyTranslator
        where TSource : EntityKeyObject
        where TTarget : EntityKeyObject
    {
        /// <summary>
        /// Null when the one-argument constructor is used, and FindAssociation then builds a single
        /// condition.
        /// </summary>
        private readonly string sourceOtherTargetProperty;

        private readonly string sourceTargetProperty;

        public DirectLinkPropertyTranslator(
            Expression<Func<TTarget, IEnumerable<TSource>>> sourceProperty)
        {
            // The name comes from the lambda's member, so x => x.Users stores "Users".
            sourceTargetProperty = GetPropertyName(sourceProperty);
        }

        public DirectLinkPropertyTranslator(
            Expression<Func<TTarget, IEnumerable<TSource>>> sourceProperty,
            Expression<Func<TTarget, IEnumerable<TSource>>> otherSourceProperty)
        {
            sourceTargetProperty = GetPropertyName(sourceProperty);
            sourceOtherTargetProperty = GetPropertyName(otherSourceProperty);
        }

        /// <summary>
        /// The restriction is built and negated as needed before it is added, so the criteria
        /// receives one criterion per call.
        /// </summary>
        protected override ICriteria ApplyCore(ICriteria criteria, QueryLinkObject query)
        {
            var association = FindAssociation(criteria, query);
            var restriction = ApplyIsLinked(association, query);

            return criteria.Add(restriction);
        }

        protected override LinkPropertyTranslatorKey GetKeyCore()
        {
            return LinkPropertyTranslatorKey.Direct(
                DomainModelMapper2.GetDomainModel<TSource>(),
                DomainModelMapper2.GetDomainModel<TTarget>());
        }

        /// <summary>
        /// Returns the name of the accessed member. A body that is not a member access throws
        /// ArgumentException.
        /// </summary>
        private static string GetPropertyName<TValue, TResult>(Expression<Func<TValue, TResult>> expression)
        {
            var memberExpression = expression.Body as MemberExpression;
            if (memberExpression != null)
            {
                return memberExpression.Member.Name;
            }

            throw new ArgumentException("Expression is not a member access", nameof(expression));
        }

        /// <summary>
        /// When IsLinked is false the condition, including an OR of two conditions, is wrapped in a
        /// single NOT.
        /// </summary>
        private ICriterion ApplyIsLinked(ICriterion criterion, QueryLinkObject query)
        {
            if (!query.IsLinked)
            {
                return Restrictions.Not(criterion);
            }

            return criterion;
        }

        private ICriterion FindAssociation(ICriteria criteria, QueryLinkObject query)
        {
            var sourceCondition = FindAssociationForProperty(criteria, query, sourceTargetProperty);

            // A null or empty second name means only one collection is checked.
            if (string.IsNullOrEmpty(sourceOtherTargetProperty))
            {
                return sourceCondition;
            }

            var otherSourceCondition = FindAssociationForProperty(criteria, query, sourceOtherTargetProperty);
            // An outer row counts as linked if either collection holds the element with SourceId.
            return Restrictions.Disjunction().Add(sourceCondition).Add(otherSourceCondition);
        }

        private ICriterion FindAssociationForProperty(ICriteria criteria, QueryLinkObject query, string propertyName)
        {
            // Equivalent to:
            // exists(select;
            //        from TargetTable as associationTarget
            //        inner join SourceAssociation as association on associationTarget.Id = association.SourceId
            //        where targetAssociatedProperty = targetId and sourceAssociatedProperty = sourceId)

            var sourceAlias = $"{criteria.Alias}.Id";
            // For propertyName "Users", for example, this gives "associationTarget.Users", which
            // is then joined under the alias "source".
            var associationTargetProperty = $"associationTarget.{propertyName}";

            var association = DetachedCriteria.For<TTarget>("associationTarget")
                .SetProjection(Projections.Property(associationTargetProperty))
                .CreateAlias(associationTargetProperty, "source")
                .SetProjection(Projections.Id())
                .Add(Restrictions.Eq("source.Id", query.SourceId))
                .Add(Restrictions.EqProperty("associationTarget.Id", sourceAlias));

            // EXISTS only needs a row to exist, so the projected column does not change the
            // result.
            return Subqueries.Exists(association);
        }
    }
}
