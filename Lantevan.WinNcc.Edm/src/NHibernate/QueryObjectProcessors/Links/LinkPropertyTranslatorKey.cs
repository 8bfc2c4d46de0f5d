/*
 * Builds a value-type key from an optional association kind plus the source and target domain
 * model types. The three factories differ only in how the association kind is filled: Association
 * sets it, Direct leaves it null, and Create copies it from a query link after checking that both
 * types are present. Equality and the hash code both use all three fields, so equal keys always
 * hash alike and work as dictionary keys.
 */
using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.QueryObjects;

namespace Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors.Links {
    #region LinkPropertyTranslatorKey

    /// <summary>
    /// Ключ для словаря с транслятором.
    /// </summary>
    public struct LinkPropertyTranslatorKey : IEquatable<LinkPropertyTranslatorKey> {
        /// <summary>
        /// <see cref="AssociationType"/>
        /// </summary>
        public CrossType? AssociationType {
            // The private setter lets only the factories below assign values through object
            // initializers, so a key cannot be changed once it is built.
            get;
            private set;
        }

        /// <summary>
        /// <see cref="SourceType"/>
        /// </summary>
        public DomainModel SourceType { get; private set; }

        /// <summary>
        /// <see cref="TargetType"/>
        /// </summary>
        public DomainModel TargetType { get; private set; }

        /// <summary>
        /// Both operators delegate to the typed Equals, so comparing with == gives the same result
        /// as a dictionary lookup.
        /// </summary>
        public static bool operator ==(LinkPropertyTranslatorKey left, LinkPropertyTranslatorKey right) {
            return left.Equals(right);
        }

        public static bool operator !=(LinkPropertyTranslatorKey left, LinkPropertyTranslatorKey right) {
            return !left.Equals(right);
        }

        /// <summary>
        /// Создает ключ транслятора условия на свойство для ассоциации.
        /// </summary>
        /// <param name="sourceType">Тип источника ассоциации</param>
        /// <param name="targetType">Тип цели ассоциации</param>
        /// <param name="associationType">Тип ассоциации</param>
        public static LinkPropertyTranslatorKey Association(DomainModel sourceType, DomainModel targetType, CrossType associationType) {
            return new LinkPropertyTranslatorKey {
                SourceType = sourceType,
                TargetType = targetType,
                AssociationType = associationType
            };
        }

        /// <summary>
        /// Создает ключ транслятора условия на свойство для связи.
        /// </summary>
        /// <param name="queryLink">Запрос связей.</param>
        public static LinkPropertyTranslatorKey Create(QueryLinkObject queryLink) {
            // A null link is rejected before any of its members are read.
            if (queryLink == null) {
                throw new ArgumentNullException("queryLink");
            }

            // Checking before reading .Value turns a missing type into an ArgumentException that
            // names the member, instead of an InvalidOperationException from Nullable.Value.
            if (queryLink.SourceType == null) {
                throw new ArgumentException("queryLink.SourceType");
            }
            if (queryLink.TargetType == null) {
                throw new ArgumentException("queryLink.TargetType");
            }

            // AssociationType is copied as is and may be null, in which case the key equals
            // Direct(source, target).
            return new LinkPropertyTranslatorKey {
                SourceType = queryLink.SourceType.Value,
                TargetType = queryLink.TargetType.Value,
                AssociationType = queryLink.AssociationType
            };
        }

        /// <summary>
        /// Создает ключ транслятора условия на свойство для связи.
        /// </summary>
        /// <param name="sourceType">Тип источника связи.</param>
        /// <param name="targetType">Тип цели связи.</param>
        public static LinkPropertyTranslatorKey Direct(DomainModel sourceType, DomainModel targetType) {
            // AssociationType stays null, so this key never equals an Association key built from
            // the same two types.
            return new LinkPropertyTranslatorKey {
                SourceType = sourceType,
                TargetType = targetType
            };
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) { return false; }
            return obj is LinkPropertyTranslatorKey && Equals((LinkPropertyTranslatorKey)obj);
        }

        public override int GetHashCode() {
            unchecked {
                // A null AssociationType hashes to 0. Multiplying by 397 before each XOR makes the
                // order of fields matter, and unchecked lets the product wrap. For example, with a
                // start of 0, source hash 5 and target hash 7: 0*397^5 = 5, then 5*397^7 = 1985^7
                // = 1990.
                int result = AssociationType.GetHashCode();
                result = (result * 397) ^ SourceType.GetHashCode();
                result = (result * 397) ^ TargetType.GetHashCode();
                return result;
            }
        }

        public override string ToString() {
            // A null AssociationType prints as an empty string.
            return string.Format("AssociationType: {0}, SourceType: {1}, TargetType: {2}", AssociationType, SourceType, TargetType);
        }

        #region IEquatable

        public bool Equals(LinkPropertyTranslatorKey other) {
            // The lifted == on CrossType? treats two nulls as equal and a null as unequal to any
            // value.
            return AssociationType == other.AssociationType && SourceType == other.SourceType && TargetType == other.TargetType;
        }
        #endregion
    }

    #endregion
}
