using System;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObject;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Workflow.Properties;

namespace Lantevan.WinNcc.Workflow
{
    /// <summary>
    /// Базовый класс для атрибутов, определяющих действие редактирования сетевых объектов.
    /// </summary>
    /// <seealso cref="System.Attribute"/>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    public abstract class ModificationActionAttribute : Attribute
    {
        /// <summary>
        /// Имя параметра типа модификации режима редактирования сети.
        /// </summary>
        private const string QueryTypeParameter = "queryType";

        /// <summary>
        /// Тип модификации режима редактирования сети.
        /// </summary>
        private static readonly Type ModificationQueryType = typeof(ModificationQuery);

        /// <summary>
        /// Тип объекта передачи данных.
        /// </summary>
        protected static readonly Type BaseDtoType = typeof(BaseDto);

        /// <summary>
        /// Инициализирует экземпляр класса
        /// <see cref="ModificationActionAttribute"/> заданными типом действия
        /// режима редактирования и модификации.
        /// </summary>
        /// <param name="actionType">Действие режима редактирования и модификации.</param>
        /// <param name="queryType">Тип модификации режима редактирования сети.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="queryType"/> равен <see langword="null" />.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <paramref name="queryType"/> не является типом, выведенным из
        /// <see cref="ModificationQuery" />.
        /// </exception>
        protected ModificationActionAttribute(ActionType actionType, Type queryType)
        {
            // A null query type is rejected before the assignability check, because that check
            // would fail on null.
            if (queryType == null)
            {
                throw new ArgumentNullException(
                    QueryTypeParameter,
                    Resources.QueryTypeIsNullExceptionMessage);
            }

            // Only types derived from ModificationQuery are accepted, so every stored QueryType
            // can be described by GetActionStringRepresentation.
            if (!ModificationQueryType.IsAssignableFrom(queryType))
            {
                throw new ArgumentException(
                    string.Format(Resources.TypeMustBeAssignableFromExceptionMessage, queryType, ModificationQueryType),
                    QueryTypeParameter);
            }

            ActionType = actionType;
            QueryType = queryType;
        }

        /// <summary>
        /// Тип модификации режима редактирования сети.
        /// </summary>
        protected Type QueryType { get; private set; }

        /// <summary>
        /// Действие режима редактирования и модификации.
        /// </summary>
        protected ActionType ActionType { get; private set; }

        /// <summary>
        /// Возвращает строковое представление действия.
        /// </summary>
        /// <param name="queryType">Тип модификации.</param>
        /// <param name="actionType">Действие режима редактирования и модификации.</param>
        /// <param name="actonArgumentTypes">
        /// Типы объектов, над которыми будет выполняться действие.
        /// </param>
        /// <returns>Строковое представление действия.</returns>
        public static string GetActionStringRepresentation(
            Type queryType, ActionType actionType, params Type[] actonArgumentTypes)
        {
            // Actions declared on the templated query type must produce the same string as those
            // on its base type, so the name is taken from the base type.
            if (queryType == typeof(ObjectModificationQueryWithTemplates))
            {
                queryType = queryType.BaseType;
            }

            var result = string.Format("{0}.{1}", queryType.Name, actionType);

            // With no argument types the result is just "QueryName.ActionType", for example
            // "RelationModificationQuery`1.Add".
            if (actonArgumentTypes.Length > 0)
            {
                // Argument names are sorted so that the order of the DTO types does not change the
                // string; types A and B give ".A.B" in either order.
                var actionArgumentNames = from actonArgumentType in actonArgumentTypes
                                          orderby actonArgumentType.Name
                                          select actonArgumentType.Name;

                foreach (var actionArgumentName in actionArgumentNames)
                {
                    result += string.Format(".{0}", actionArgumentName);
                }
            }

            return result;
        }

        /// <summary>
        /// Определяет, равен ли действие заданному объекту.
        /// </summary>
        /// <param name="obj">
        /// Объект, с которым необходимо сравнить данный экземпляр действия.
        /// </param>
        /// <returns>
        /// Значение <c>true</c>, если заданный объект и данное действие равны;
        /// в противном случае — <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            return IsEqualsTo(obj);
        }

        /// <summary>
        /// Возвращает хэш-код для данного экземпляра действия редактирования
        /// и модификации.
        /// </summary>
        /// <returns>
        /// 32-битное целое, вычисленное по хэшу строкового представления действия.
        /// </returns>
        public override int GetHashCode()
        {
            // The hash is derived from ToString() so that attributes that produce the same string
            // get the same hash code, and this holds across processes.
            using (var hash = new SHA256CryptoServiceProvider())
            {
                var value = hash.ComputeHash(Encoding.UTF8.GetBytes(ToString()));

                // Only the first four bytes of the SHA-256 digest are used, read as a 32-bit
                // integer in machine byte order.
                return BitConverter.ToInt32(value, 0);
            }
        }

        /// <summary>
        /// Возвращает строковое представление действия редактирования и
        /// модификации.
        /// </summary>
        /// <returns>Строковое представление действия.</returns>
        public override string ToString()
        {
            // The base form carries no argument types, so this yields only "QueryName.ActionType".
            return GetActionStringRepresentation(QueryType, ActionType);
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
        protected virtual bool IsEqualsTo(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Any subclass instance passes this cast, so the base comparison looks only at the
            // action type and the query type.
            var other = obj as ModificationActionAttribute;

            if (other == null)
            {
                return false;
            }

            if (ActionType != other.ActionType)
            {
                return false;
            }

            if (QueryType != other.QueryType)
            {
                return false;
            }
                
            return true;
        }
    }
}
