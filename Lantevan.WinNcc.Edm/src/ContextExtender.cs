/*
 * Builds Entity Framework entity set names and EntityKey values for entity types from an
 * IObjectContext's metadata. GetObjectKey prefixes the set name with the default container name.
 * The set name comes from GetEntitySetName, which caches results per context type and entity type
 * in a static dictionary guarded by a lock. On a cache miss, GetSingleEntitySetName searches the
 * conceptual-model container for the set whose element type name matches the type's direct
 * EntityObject subclass.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Linq;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Методы доступа к значениям переменных ObjectContext через свойства.
    /// </summary>
    static class ContextExtender
    {
        /// <summary>
        /// Every key built here has one member with this name, so GetObjectKey fits only entities
        /// keyed by a single int Id.
        /// </summary>
        private const string KeyFieldName = "Id";

        // данные полученные рефлексией кэшируются, чтобы не тратить время на дублирующий анализ
        private static readonly IDictionary<Type, IDictionary<Type, string>> Cache = new Dictionary<Type, IDictionary<Type, string>>();

        public static string GetEntitySetName<T>(this IObjectContext context)
            where T : EntityObject
        {
            return GetEntitySetName(context, typeof (T));
        }

        public static EntityKey GetObjectKey<T>(this IObjectContext context, int id)
            where T : EntityObject
        {
            return GetObjectKey(context, id, typeof(T));
        }

        public static EntityKey GetObjectKey(this IObjectContext context, int id, Type type)
        {
            // For example, a container named C, a set named S and id 5 give a key for set C.S with
            // Id = 5.
            return new EntityKey(context.GetQualifiedEntitySetName(type), KeyFieldName, id);
        } 

        public static string GetQualifiedEntitySetName<T>(this IObjectContext context)
            where T : EntityObject
        {
            return GetQualifiedEntitySetName(context, typeof (T));
        }

        public static string GetQualifiedEntitySetName(this IObjectContext context, Type type)
        {
            return string.Format("{0}.{1}", context.DefaultContainerName, context.GetEntitySetName(type));
        }

        /// <summary>
        /// Возвращает типа, который напрямую наследует <see cref="EntityObject"/>
        /// </summary>
        /// <param name="type">Первоначальный тип</param>
        /// <returns>Тип, который должен соответствовать именованному объекту</returns>
        private static Type GetAncestor(Type type)
        {
            // для работы со сгенерированными EF-прокси
            var result = type;
            // Walks up until the parent is EntityObject itself, so a generated proxy subclass maps
            // to its entity: for Proxy → Entity → EntityObject the result is Entity.
            while (result.BaseType != typeof(EntityObject))
            {
                result = result.BaseType;
            }

            return result;
        }


        private static string GetEntitySetName(this IObjectContext context, Type entityType)
        {
            string name;

            // The cache is static and shared by all threads and contexts. Results are keyed first
            // by the concrete context type, so all contexts of one type share the same names.
            lock (Cache)
            {
                var contextType = context.GetType();
                IDictionary<Type, string> contextCache;
                if (!Cache.TryGetValue(contextType, out contextCache))
                {
                    contextCache = new Dictionary<Type, string>();
                    Cache.Add(contextType, contextCache);
                }

                if (!contextCache.TryGetValue(entityType, out name))
                {
                    name = GetSingleEntitySetName(context, entityType);
                    contextCache.Add(entityType, name);
                }
            }
            return name;
        }

        private static string GetSingleEntitySetName(IObjectContext context, Type entityType)
        {
            var container = context.MetadataWorkspace.GetEntityContainer(context.DefaultContainerName, DataSpace.CSpace);
            // Matching uses the simple type name only. Single throws if no set, or more than one,
            // has that element type name.
            var set = (from es in container.BaseEntitySets
                where es.ElementType.Name == GetAncestor(entityType).Name
                select es).Single();
            return set.Name;
        }
    }
}
