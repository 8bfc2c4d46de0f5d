using System;
using System.Data.Entity.Core;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Diagnostics.CodeAnalysis;

using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Расширение функциональности EntityReference.
    /// </summary>
    static class EntityReferenceExtension
    {
        /// <summary>
        /// Получить идентификтаор объекта по ссылке на объект.
        /// </summary>
        /// <typeparam name="T">Тип объекта.</typeparam>
        /// <param name="entityReference">Ссылка на объект.</param>
        /// <returns>Идентификатор объекта.</returns>
        public static int GetId<T>(this EntityReference<T> entityReference)
            where T : class
        {
            // без этой загрузки обращение к EntityKey будет генерировать исключение InvalidOperationException "The related end 'Parent' does not contain any entity keys. 'N#Parent' may not be serialized without at least one piece of key information."
            // например, если в БД парсеры висели на незагруженной связи "VipNet-уровень"
            if (entityReference.EntityKey != null)
            {
                return (int)entityReference.EntityKey.EntityKeyValues[0].Value;
            }
            
            // An already loaded related object supplies its Id directly, even when the reference
            // holds no key.
            var singleEntity = entityReference.Value as INccEntity;
            if (singleEntity != null)
            {
                return singleEntity.Id;
            }

            // A failed load is logged and swallowed, so callers get 0 instead of an exception.
            try
            {
                entityReference.Load();
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "GetEntityProperty");
            }

            if (entityReference.EntityKey != null)
            {
                return (int)entityReference.EntityKey.EntityKeyValues[0].Value;
            }
            // A result of 0 means the id could not be found: no key, no loaded value, or a failed
            // load.
            return 0;
        }
    }
}
