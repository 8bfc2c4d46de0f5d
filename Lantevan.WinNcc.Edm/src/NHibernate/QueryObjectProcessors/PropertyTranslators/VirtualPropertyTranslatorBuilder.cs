using System.Collections.Generic;

using NHibernate;
using NHibernate.Impl;
using NHibernate.SqlCommand;

namespace Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors.PropertyTranslators
{
    public sealed class VirtualPropertyTranslatorBuilder
    {
        /// <summary>
        ///     Виртуальное свойство
        /// </summary>
        private readonly string virtualPropertyName;

        /// <summary>
        ///     Функции для выполнения запроса к БД
        /// </summary>
        private readonly List<System.Func<ICriteria, ICriteria>> translators =
            new List<System.Func<ICriteria, ICriteria>>();

        /// <summary>
        ///     Инициализирует новый объект <see cref="VirtualPropertyTranslatorBuilder" />, задавая виртуальное свойство
        /// </summary>
        private VirtualPropertyTranslatorBuilder(string virtualPropertyName)
        {
            this.virtualPropertyName = virtualPropertyName;
        }

        /// <summary>
        ///     Создать построитель для виртуального свойства virtualPropertyName
        /// </summary>
        public static VirtualPropertyTranslatorBuilder For(string virtualPropertyName)
        {
            return new VirtualPropertyTranslatorBuilder(virtualPropertyName);
        }

        /// <summary>
        ///     Внутреннее сцепление по joinTable
        /// </summary>
        public VirtualPropertyTranslatorBuilder InnerJoin(string joinTable)
        {
            // Joins are stored and run later in the order they were added, so a nested path must
            // follow its parent.
            translators.Add(x => ApplyInnerJoin(x, joinTable));
            return this;
        }

        /// <summary>
        ///     Внутреннее сцепление по joinTable с joinTableProperty
        /// </summary>
        public VirtualPropertyTranslator InnerJoin(string joinTable, string joinTableProperty)
        {
            // Ends the chain: every join added before this call, including this one, goes into the
            // translator it returns.
            return InnerJoin(joinTable).Create(joinTableProperty);
        }

        public VirtualCollectionNotEmptyPropertyTranslator NotEmpty(string propertyName)
        {
            return new VirtualCollectionNotEmptyPropertyTranslator(virtualPropertyName, propertyName);
        }

        public UserHasLinkedUserVirtualPropertyTranslator UserHasLinkedUser()
        {
            return new UserHasLinkedUserVirtualPropertyTranslator(virtualPropertyName);
        }

        private ICriteria ApplyInnerJoin(ICriteria criteria, string associationPath)
        {
            // Reuses an existing join on the same path, so two translators asking for the same
            // table do not add a second join.
            // The alias is the path in lower case, for example "Users" gives "users"; the
            // restriction's property path must use this alias. Under a nested join the alias is
            // prefixed with the parent's alias, for example "users_network".
            var isRoot = criteria is CriteriaImpl;
            var alias = isRoot
                ? associationPath.ToLowerInvariant()
                : criteria.Alias + "_" + associationPath.ToLowerInvariant();
            var query = isRoot ? criteria.GetCriteriaByPath(associationPath) : criteria.GetCriteriaByAlias(alias);
            if (query != null)
            {
                return query;
            }

            return criteria.CreateCriteria(associationPath, alias, JoinType.InnerJoin);
        }

        private VirtualPropertyTranslator Create(string joinTableProperty)
        {
            // Each join is applied to the criteria the previous one returned, so a later path is
            // resolved against the earlier join.
            System.Func<ICriteria, ICriteria> compositeTranslator = criteria =>
                {
                    foreach (var translator in translators)
                    {
                        criteria = translator(criteria);
                    }

                    return criteria;
                };
            return new VirtualPropertyTranslator(virtualPropertyName, joinTableProperty, compositeTranslator);
        }
    }
}
