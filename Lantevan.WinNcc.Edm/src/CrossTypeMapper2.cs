/*
 * Maps in both directions between CrossType values and the entity classes registered for them. The
 * static constructor fills two dictionaries through Register, which writes each pair into both.
 * After initialization, either lookup answers for exactly the eight registered types and nothing
 * else.
 */
using System;
using System.Collections.Generic;

using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Edm
{
    public static class CrossTypeMapper2
    {
        #region Static fields

        /// <summary>
        /// Both maps are written only during static construction and are read afterwards.
        /// </summary>
        private static readonly Dictionary<CrossType, Type> modelToTypeCache;

        private static readonly Dictionary<Type, CrossType> typeToModelCache;

        static CrossTypeMapper2()
        {
            modelToTypeCache = new Dictionary<CrossType, Type>();
            typeToModelCache = new Dictionary<Type, CrossType>();

            // Each CrossType and each entity type should appear once here; Register overwrites
            // existing keys, so a repeat would leave the two maps no longer inverse.
            Register<Collective>(CrossType.Collective);
            Register<UserDivisionRegistration>(CrossType.UserDivisionRegistration);
            Register<AppliedTaskRegistration>(CrossType.AppliedTaskRegistration);

            Register<UsersLink>(CrossType.UsersLink);
            Register<UserDivisionLink>(CrossType.UserDivisionLink);
            Register<NetworkNodesLink>(CrossType.NetworkNodesLink);
            Register<NetworkGroupNodeLink>(CrossType.NetworkGroupNodeLink);
            Register<NetworkGroupsLink>(CrossType.NetworkGroupsLink);
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Получить <see cref="CrossType"/> по <see cref="System.Type"/> объекта.
        /// </summary>
        /// <param name="entityType"><see cref="System.Type"/> объекта.</param>
        /// <returns><see cref="CrossType"/> объекта.</returns>
        public static CrossType GetCrossType(Type entityType)
        {
            // Реверс: EF тип-CrossType
            if (!typeToModelCache.ContainsKey(entityType))
            {
                // Lookup is by exact Type, so a subclass of a registered entity is not found and
                // also ends up here.
                throw new ArgumentOutOfRangeException("entityType");
            }

            return typeToModelCache[entityType];
        }

        /// <summary>
        /// Получить <see cref="CrossType"/> по типу объекта.
        /// </summary>
        /// <typeparam name="T">Тип объекта.</typeparam>
        /// <returns><see cref="CrossType"/> объекта.</returns>
        public static CrossType GetCrossType<T>() where T : EntityKeyObject
        {
            // Performs the same lookup using the generic argument, so T must be one of the
            // registered classes.
            return GetCrossType(typeof(T));
        }

        /// <summary>
        /// Получить <see cref="System.Type"/> объекта по <see cref="CrossType"/> объекта.
        /// </summary>
        /// <param name="crossType"><see cref="CrossType"/> объекта.</param>
        /// <returns><see cref="System.Type"/> объекта.</returns>
        public static Type GetEntityType(CrossType crossType)
        {
            if (!modelToTypeCache.ContainsKey(crossType))
            {
                // A CrossType with no registration throws instead of returning null.
                throw new ArgumentOutOfRangeException("crossType");
            }

            return modelToTypeCache[crossType];
        }

        #endregion

        #region Private

        /// <summary>
        /// Writes the pair into both maps so each direction stays in step with the other.
        /// </summary>
        private static void Register<TEntity>(CrossType crossType) where TEntity : EntityKeyObject
        {
            modelToTypeCache[crossType] = typeof(TEntity);
            typeToModelCache[typeof(TEntity)] = crossType;
        }

        #endregion Private
    }
}
