/*
 * Pairs an object id with its DomainModel type so the pair can act as one key. Two instances are
 * equal when both the id and the type match. Both GetHashCode and the public HashCode string come
 * from one text: the id followed by the type's text from FastEnumStrings.
 */
using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.Client
{
    /// <summary>
    /// Комбинированный идентификатор объекта, состоящий из его Id и типа
    /// </summary>
    internal class EntityObjectCompositeIdentifier
    {
        /// <summary>
        /// Конструктор структуры
        /// </summary>
        public EntityObjectCompositeIdentifier(int objectId, DomainModel entityType)
        {
            this.ObjectId = objectId;
            this.EntityType = entityType;
        }

        /// <summary>
        /// Тип объекта
        /// </summary>
        public DomainModel EntityType
        {
            get;
            private set;
        }

        /// <summary>
        /// Получить строку для хэширования
        /// </summary>
        private string GetStringForHash()
        {
            // The two parts are joined with no separator. For ObjectId 42 the result is "42"
            // directly followed by the type text, so equal identifiers produce equal strings and
            // equal hash codes.
            return string.Format("{0}{1}", this.ObjectId, FastEnumStrings<DomainModel>.GetString(this.EntityType));
        }

        /// <summary>
        /// Хэш-код
        /// </summary>
        public string HashCode
        {
            get
            {
                return GetStringForHash();
            }
        }

        /// <summary>
        /// ID объекта
        /// </summary>
        public int ObjectId
        {
            get;
            private set;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // This is an exact runtime type check, so an instance of a derived type is never equal
            // to this one, even with the same id and type.
            if (!this.GetType().Equals(obj.GetType()))
            {
                return false;
            }

            EntityObjectCompositeIdentifier entityIdentifier = (EntityObjectCompositeIdentifier)obj;

            return this.ObjectId == entityIdentifier.ObjectId &&
                this.EntityType == entityIdentifier.EntityType;
        }

        public override int GetHashCode()
        {
            return this.GetStringForHash().GetHashCode();
        }
    }
}
