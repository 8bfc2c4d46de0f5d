using System;
using System.Collections.Generic;
using System.Linq;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Edm.Properties;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Преобразовщик типов объектов
    /// </summary>
    public static class DomainModelMapper
    {
        /// <summary>
        /// Пространство имен сущностей.
        /// </summary>
        const string EntityNamespace = "Lantevan.WinNcc.Edm";

        /// <summary>
        /// Имя аргумента для перечня<see cref="DomainModel"/>.
        /// </summary>
        const string EnumMemberParameterName = "enumMember";

        /// <summary>
        /// Коллекция значений <see cref="DomainModel"/> и соответствующих им типов.
        /// </summary>
        private static readonly List<KeyValuePair<DomainModel, Type>> Cache = new List<KeyValuePair<DomainModel, Type>>();

        /// <summary>
        /// Возвращает соответствующий типу объекта данных тип доменной модели
        /// </summary>
        /// <param name="entityType">Тип объекта данных</param>
        /// <returns>Тип доменной модели объекта</returns>
        public static DomainModel GetDomainModel(Type entityType)
        {
            // Lookup is a linear scan by type, so the cost grows with the number of mapped types.
            var result = Cache.Where(item => item.Value == entityType).Select(item => item.Key).FirstOrDefault();
            // The enum default doubles as "not found". A type whose name does not parse is looked
            // up again on every call and is never cached.
            if (result == default(DomainModel))
            {
                result = AddDomainModelToCache(entityType);
            }
            return result;
        }

        /// <summary>
        /// Добавляет тип в кеш.
        /// </summary>
        /// <param name="entityType">Тип объекта.</param>
        /// <returns>Тип доменной модели. Если тип не найден, то возвращается значение по умолчанию.</returns>
        private static DomainModel AddDomainModelToCache(Type entityType)
        {
            DomainModel result;
            // Parsing ignores case and matches the type's short name to an enum member, so a
            // generated proxy whose name differs from its entity type does not match.
            if (EnumParser.TryParse(entityType.Name, out result, true))
            {
                Cache.Add(new KeyValuePair<DomainModel, Type>(result, entityType));
                return result;
            }
            return 0;
        }

        /// <summary>
        /// Добавить тип в кеш
        /// </summary>
        /// <param name="enumMember">Тип доменной модели объекта</param>
        /// <returns>Тип объекта данных</returns>
        private static Type AddTypeToCache(DomainModel enumMember)
        {
            // Looks only in the fixed namespace. Type.GetType without an assembly name searches
            // the calling assembly and mscorlib.
            var entityType = Type.GetType(string.Format("{0}.{1}", EntityNamespace, enumMember), false);
            if (entityType != null)
            {
                Cache.Add(new KeyValuePair<DomainModel, Type>(enumMember, entityType));
            }
            else
            {
                var message = string.Format(Resources.DomainModelIsNotMappedToEntityObjectExceptionMessage, enumMember.GetType().Name, enumMember);
                // Throws rather than return null, so a successful call always yields a mapped
                // type.
                throw new ArgumentException(message, EnumMemberParameterName);
            }
            return entityType;
        }
    }
}
