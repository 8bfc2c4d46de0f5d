/*
 * Marks a translator class with the DTO type and entity type it converts between; AllowMultiple
 * lets one class declare several such pairs. The constructor checks both types as soon as the
 * attribute is instantiated, for example when it is read through reflection. It rejects a null
 * type or a type outside the expected hierarchy before either property is set.
 */
using System;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EntityTranslators.Properties;
using System.Data.Entity.Core.Objects.DataClasses;

namespace Lantevan.WinNcc.EntityTranslators
{
    /// <summary>
    /// Specifies that a type defines translator between entity and DTO (data transfer) objects.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class TranslatorAttribute : Attribute
    {
        private const string DtoTypeParameter = "dtoType";
        private const string EntityTypeParameter = "entityType";

        public TranslatorAttribute(Type dtoType, Type entityType)
        {
            if (dtoType == null)
                throw new ArgumentNullException(DtoTypeParameter, Resources.DtoTypeIsNull);

            if (!typeof(BaseDto).IsAssignableFrom(dtoType))
                throw new ArgumentException(Resources.InvalidTypeExpectedSubtypeOfBaseDto, DtoTypeParameter);

            if (entityType == null)
                throw new ArgumentNullException(EntityTypeParameter, Resources.EntityTypeIsNull);

            // The entity type is accepted if it derives from either EntityKeyObject or
            // EntityObject; it does not need to derive from both.
            if (!typeof(EntityKeyObject).IsAssignableFrom(entityType) && !typeof(EntityObject).IsAssignableFrom(entityType))
                throw new ArgumentException(Resources.InvalidEntityType, EntityTypeParameter);

            DtoType = dtoType;
            EntityType = entityType;
        }

        /// <summary>
        /// Gets the type of DTO object.
        /// </summary>
        public Type DtoType { get; private set; }

        /// <summary>
        /// Gets the type of entity object.
        /// </summary>
        public Type EntityType { get; private set; }
    }
}
