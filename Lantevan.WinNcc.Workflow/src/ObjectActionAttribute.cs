namespace Lantevan.WinNcc.Workflow
{
    using System;

    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.Workflow.Properties;

    /// <summary>
    /// Атрибут, предназначенный для декларивного описания запроса на действие
    /// с объектами, связанными с изменением объекта.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public sealed class ObjectActionAttribute : ModificationActionAttribute
    {
        #region Constants and Fields

        /// <summary>
        /// Имя параметра <see cref="ObjectActionAttribute.dtoType"/>.
        /// </summary>
        private const string DtoTypeParameter = "dtoType";

        /// <summary>
        /// Тип объекта для изменения.
        /// </summary>
        private readonly Type dtoType;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectActionAttribute"/> class.
        /// </summary>
        /// <param name="actionType">
        /// Тип действия.
        /// </param>
        /// <param name="dtoType">
        /// Тип объекта для изменения.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Значение <paramref name="dtoType"/> равно null.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// Значение <paramref name="dtoType"/> является недопустимым.
        /// </exception>
        public ObjectActionAttribute(ActionType actionType, Type dtoType)
            : base(actionType, typeof(ObjectModificationQuery))
        {
            // The parameter name passed is the constant "dtoType", so the exception names the
            // constructor argument.
            if (dtoType == null)
            {
                throw new ArgumentNullException(DtoTypeParameter, Resources.DtoTypeIsNullExceptionMessage);
            }

            // Only types derived from BaseDtoType are accepted. For instance, UserDto passes, but
            // a type such as string throws ArgumentException when the attribute is constructed.
            if (!BaseDtoType.IsAssignableFrom(dtoType))
            {
                throw new ArgumentException(
                    string.Format(Resources.TypeMustBeAssignableFromExceptionMessage, dtoType, BaseDtoType),
                    DtoTypeParameter);
            }

            this.dtoType = dtoType;
        }

        #endregion

        #region  Methods

        /// <inheritdoc />
        public override string ToString()
        {
            return GetActionStringRepresentation(QueryType, ActionType, dtoType);
        }

        /// <inheritdoc />
        protected override bool IsEqualsTo(object obj)
        {
            // Equality needs the base fields to match, namely the action and query type, and also
            // the same DTO type. Two attributes for the same action on different DTOs are
            // therefore distinct.
            if (!base.IsEqualsTo(obj))
            {
                return false;
            }

            var attr = obj as ObjectActionAttribute;

            if (attr == null)
            {
                return false;
            }

            // Type identity is compared by reference. A derived DTO type does not equal its base
            // type.
            if (attr.dtoType != this.dtoType)
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}
