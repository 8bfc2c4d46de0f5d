using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors.Links
{
    /// <summary>
    /// Second step of the fluent setup: picks an association-based or direct translator for the
    /// pair of types fixed by LinkPropertyTranslator.For.
    /// </summary>
    public sealed class LinkPropertyTranslatorSelector<TSource, TTarget>
        where TSource : EntityKeyObject
        where TTarget : EntityKeyObject
    {
        /// <summary>
        ///     Создает транслятор для ассоциаций
        /// </summary>
        /// <typeparam name="TAssociation">
        ///     Тип ассоциации, связывающей TSource и TTarget.
        /// </typeparam>
        public AssociationLinkPropertyTranslator<TSource, TTarget, TAssociation> AssociatedBy<TAssociation>()
            where TAssociation : EntityKeyObject
        {
            // The returned translator still needs NavigateSource and NavigateTarget to be set
            // before it is applied.
            return new AssociationLinkPropertyTranslator<TSource, TTarget, TAssociation>();
        }

        /// <summary>
        ///     Создает транслятор для прямой связи многие к одному
        /// </summary>
        public DirectLinkPropertyTranslator<TSource, TTarget> Direct(
            Expression<Func<TTarget, IEnumerable<TSource>>> sourceProperty)
        {
            return new DirectLinkPropertyTranslator<TSource, TTarget>(sourceProperty);
        }

        /// <summary>
        ///     Создает транслятор для прямой связи один ко многим
        /// </summary>
        public DirectLinkPropertyTranslator<TSource, TTarget> Direct(
            Expression<Func<TTarget, IEnumerable<TSource>>> sourceProperty,
            Expression<Func<TTarget, IEnumerable<TSource>>> otherSourceProperty)
        {
            // Both expressions must be plain member accesses on TTarget, or the constructor throws
            // ArgumentException.
            return new DirectLinkPropertyTranslator<TSource, TTarget>(sourceProperty, otherSourceProperty);
        }
    }
}
