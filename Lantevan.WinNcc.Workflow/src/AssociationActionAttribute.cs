using System;

using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Workflow.Properties;

namespace Lantevan.WinNcc.Workflow
{
    /// <summary>
    /// Атрибут действия режима редактирования и
    /// модификации, задающий действие над связью двух
    /// объектов передачи данных.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public sealed class AssociationActionAttribute : ModificationActionAttribute
    {
        /// <summary>
        /// Имя параметра действия режима редактирования.
        /// </summary>
        private const string ActionTypeParameterName = "actionType";

        /// <summary>
        /// Имя параметра типа первого объекта передачи данных.
        /// </summary>
        private const string FirstDtoTypeParameter = "firstDtoType";
        
        /// <summary>
        /// Имя параметра типа модификации режима редактирования сети.
        /// </summary>
        private const string QueryTypeParameter = "queryType";

        /// <summary>
        /// Имя параметра типа второго объекта передачи данных.
        /// </summary>
        private const string SecondDtoTypeParameter = "secondDtoType";

        /// <summary>
        /// Тип объекта первой передачи данных.
        /// </summary>
        private readonly Type firstDtoType;

        /// <summary>
        /// Тип объекта второй передачи данных.
        /// </summary>
        private readonly Type secondDtoType;

        /// <summary>
        /// Инициализирует экземпляр класса
        /// <see cref="AssociationActionAttribute" /> заданными типом
        /// действия режима редактирования и модификации, типом модификации,
        /// типом первого и второго объекта передачи данных.
        /// </summary>
        /// <param name="actionType">
        /// Действие режима редактирования и модификации.
        /// </param>
        /// <param name="queryType">
        /// Тип модификации режима редактирования сети.
        /// </param>
        /// <param name="firstDtoType">Тип первого объекта передачи данных.</param>
        /// <param name="secondDtoType">Тип второго объекта передачи данных.</param>
        /// <exception cref="ArgumentException">
        /// <paramref name="actionType"/> не является
        /// <see cref="ActionType.Add" /> или <see cref="ActionType.Delete" />.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="queryType" /> не является типом, выведенным из
        /// <see cref="RelationModificationQuery{T}" />,
        /// для T может быть указан любой тип <see cref="BaseDto" />.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="firstDtoType"/> равен <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="firstDtoType"/> не является типом, выведенным из
        /// <see cref="BaseDto"/>
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="secondDtoType"/> равен <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="secondDtoType"/> не является типом, выведенным из
        /// <see cref="BaseDto"/>.
        /// </exception>
        public AssociationActionAttribute(
            ActionType actionType,
            Type queryType,
            Type firstDtoType,
            Type secondDtoType)
            : base(actionType, queryType)
        {
            // An association can only be created or removed, so every other action type is
            // rejected.
            if (actionType != ActionType.Add && actionType != ActionType.Delete)
            {
                throw new ArgumentException(
                    Resources.ActionTypeCanBeAddOrDeleteExceptionMessage, ActionTypeParameterName);
            }

            // The query type must derive from RelationModificationQuery for one of these three DTO
            // arguments. Because the generic type is not covariant, a relation query over any
            // other DTO type is rejected here.
            if (!typeof(RelationModificationQuery<CoordinatorDto>).IsAssignableFrom(queryType)
                && !typeof(RelationModificationQuery<NetworkObjectDto>).IsAssignableFrom(queryType)
                && !typeof(RelationModificationQuery<BaseDto>).IsAssignableFrom(queryType))
            {
                // The message names the open generic type, not the three closed forms that were
                // checked.
                throw new ArgumentException(
                    string.Format(
                        Resources.TypeMustBeAssignableFromExceptionMessage,
                        queryType,
                        typeof(RelationModificationQuery<>)),
                    QueryTypeParameter);
            }

            if (firstDtoType == null)
            {
                throw new ArgumentNullException(
                    FirstDtoTypeParameter,
                    Resources.FirstDtoTypeisNullExceptionMessage);
            }

            // Both DTO types must derive from BaseDto; the check for each one comes after its own
            // null check.
            if (!BaseDtoType.IsAssignableFrom(firstDtoType))
            {
                throw new ArgumentException(
                    string.Format(Resources.TypeMustBeAssignableFromExceptionMessage, firstDtoType, BaseDtoType),
                    FirstDtoTypeParameter);
            }

            if (secondDtoType == null)
            {
                throw new ArgumentNullException(
                    SecondDtoTypeParameter, Resources.SecondDtoTypeIsNullExceptionMessage);
            }

            if (!BaseDtoType.IsAssignableFrom(secondDtoType))
            {
                throw new ArgumentException(
                    string.Format(Resources.TypeMustBeAssignableFromExceptionMessage, secondDtoType, BaseDtoType),
                    SecondDtoTypeParameter);
            }

            this.firstDtoType = firstDtoType;
            this.secondDtoType = secondDtoType;
        }

        /// <summary>
        /// Возвращает строковое представление действия.
        /// </summary>
        /// <returns>
        /// Строковое представление действия редактирования и модификации.
        /// </returns>
        public override string ToString()
        {
            // The sorted argument names make A-B and B-A give the same string, and therefore the
            // same hash code, which matches the symmetric equality below.
            return GetActionStringRepresentation(QueryType, ActionType, firstDtoType, secondDtoType);
        }

        /// <summary>
        /// Определяет, равно ли действие заданному объекту.
        /// </summary>
        /// <param name="obj">
        /// Объект, с которым необходимо сравнить данный экземпляр действия.
        /// </param>
        /// <returns>
        /// Значение <c>true</c>, если заданный объект и данное действие равны;
        /// в противном случае — <c>false</c>.
        /// </returns>
        protected override bool IsEqualsTo(object obj)
        {
            if (!base.IsEqualsTo(obj))
            {
                return false;
            }

            // The cast is safe only because base.IsEqualsTo has already confirmed the type. Even
            // so, any ModificationActionAttribute subclass passes that check, so an object of
            // another subclass would make this cast throw.
            var other = (AssociationActionAttribute)obj;

            if (other.firstDtoType == firstDtoType && other.secondDtoType == secondDtoType)
            {
                return true;
            }

            // An association is undirected, so swapped DTO types still count as the same action.
            if (other.firstDtoType == secondDtoType && other.secondDtoType == firstDtoType)
            {
                return true;
            }

            return false;
        }
    }
}
