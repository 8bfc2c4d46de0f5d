/*
 * Adds to a criteria query an EXISTS subquery over the TAssociation entity, or NOT EXISTS when the
 * query asks for unlinked rows. The subquery keeps outer rows that an association row joins to the
 * query's SourceId. NavigateSource and NavigateTarget each store a navigation property name, and
 * both must be set before Apply, because FindAssociation builds its property paths from them.
 * InAnyOrder also accepts links stored in the reverse direction. GetKey identifies the translator
 * by its source model, target model and association cross type.
 */
using System;
using System.Linq.Expressions;

using Lantevan.WinNcc.Contracts.QueryObjects;

using NHibernate;
using NHibernate.Criterion;


namespace Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors.Links
{
    /// <summary>
    ///     Транслятор LinkPropertyTranslator для ассоциаций
    /// </summary>
    /// <typeparam name="TSource">
    ///     Тип сущности, выбираемой запросом. Является составляющей некоторой ассоциации.
    /// </typeparam>
    /// <typeparam name="TTarget">
    ///     Тип сущности, идентифицирующей запрос.
    /// </typeparam>
    /// <typeparam name="TAssociation">
    ///     Тип ассоциации, связывающей сущности TSource и TTarget.
    /// </typeparam>
    public sealed class AssociationLinkPropertyTranslator<TSource, TTarget, TAssociation>
            : LinkPropertyTranslator
        where TSource : EntityKeyObject
        where TTarget : EntityKeyObject
        where TAssociation : EntityKeyObject
    {
        /// <summary>
        /// Stays false unless InAnyOrder is called, and then only the target-equals-row,
        /// source-equals-SourceId direction matches.
        /// </summary>
        private bool inAnyOrder = false;
        /// <summary>
        /// Null until NavigateSource is called, and then used as the middle segment of
        /// "association.{name}.Id".
        /// </summary>
        private string sourceProperty;
        private string targetProperty;

        public AssociationLinkPropertyTranslator<TSource, TTarget, TAssociation> InAnyOrder()
        {
            inAnyOrder = true;
            return this;
        }

        public AssociationLinkPropertyTranslator<TSource, TTarget, TAssociation> NavigateSource(
            Expression<Func<TAssociation, EntityKeyObject>> navigationProperty)
        {
            sourceProperty = GetPropertyName(navigationProperty);
            return this;
        }

        public AssociationLinkPropertyTranslator<TSource, TTarget, TAssociation> NavigateTarget(
            Expression<Func<TAssociation, EntityKeyObject>> navigationProperty)
        {
            targetProperty = GetPropertyName(navigationProperty);
            return this;
        }

        protected override ICriteria ApplyCore(ICriteria criteria, QueryLinkObject query)
        {
            var association = FindAssociation(criteria, query);
            var restriction = ApplyIsLinked(Subqueries.Exists(association), query);

            return criteria.Add(restriction);
        }

        protected override LinkPropertyTranslatorKey GetKeyCore()
        {
            return LinkPropertyTranslatorKey.Association(
                DomainModelMapper2.GetDomainModel<TSource>(),
                DomainModelMapper2.GetDomainModel<TTarget>(),
                CrossTypeMapper2.GetCrossType<TAssociation>());
        }

        /// <summary>
        /// Accepts only a body that accesses a member, and returns the last member's name, so x
        /// =&gt; x.A.B gives "B". A method call or any other body throws ArgumentException.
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
        /// When IsLinked is false the EXISTS is wrapped in NOT, so the query keeps the rows that
        /// have no matching link.
        /// </summary>
        private ICriterion ApplyIsLinked(ICriterion criterion, QueryLinkObject query)
        {
            if (!query.IsLinked)
            {
                return Restrictions.Not(criterion);
            }

            return criterion;
        }

        private DetachedCriteria FindAssociation(ICriteria criteria, QueryLinkObject query)
        {
            // This correlates the subquery with the outer row. With the root alias "this", for
            // example, it gives "this.Id".
            var sourceAlias = $"{criteria.Alias}.Id";
            // With targetProperty "SecondLinkedUser", for example, this gives
            // "association.SecondLinkedUser.Id".
            var associationTargetProperty = $"association.{targetProperty}.Id";
            var associationSourceProperty = $"association.{sourceProperty}.Id";

            var association = DetachedCriteria.For<TAssociation>("association")
                                              .SetProjection(Projections.Property(associationTargetProperty))
                                              .SetProjection(Projections.Property(associationSourceProperty));

            // This ORs both directions. With SourceId 5 and an outer row of id 7, a link with
            // source 5 and target 7 matches through the first conjunction, and a link with source
            // 7 and target 5 matches through the second.
            if (inAnyOrder)
            {
                ICriterion sourceEqSourceAndTargetEqTarget = Restrictions.Disjunction()
                    .Add(Restrictions.Conjunction()
                        .Add(Restrictions.EqProperty(associationTargetProperty, sourceAlias))
                        .Add(Restrictions.Eq(associationSourceProperty, query.SourceId)))
                    .Add(Restrictions.Conjunction()
                        .Add(Restrictions.Eq(associationTargetProperty, query.SourceId))
                        .Add(Restrictions.EqProperty(associationSourceProperty, sourceAlias)));

                association.Add(sourceEqSourceAndTargetEqTarget);
            }
            else
            {
                // Only one direction is checked here: the association's target must be the outer
                // row and its source must be SourceId.
                ICriterion sourceEqSourceAndTargetEqTarget = Restrictions.Conjunction()
                    .Add(Restrictions.EqProperty(associationTargetProperty, sourceAlias))
                    .Add(Restrictions.Eq(associationSourceProperty, query.SourceId));

                association.Add(sourceEqSourceAndTargetEqTarget);
            }

            return association;
        }
    }
}
