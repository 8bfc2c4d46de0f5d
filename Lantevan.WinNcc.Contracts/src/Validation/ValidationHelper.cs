using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.Contracts.Validation
{
    /// <summary>
    /// Вспомогательный класс валидации.
    /// </summary>
    public static class ValidationHelper
    {
        /// <summary>
        /// Each type's validators are resolved once and cached for the life of the process. The
        /// lock guards this dictionary, since Dictionary is not safe for concurrent writes.
        /// </summary>
        private static readonly Dictionary<Type, IObjectValidator[]> validatorsCache = new Dictionary<Type, IObjectValidator[]>();

        /// <summary>
        /// Получить максимальное значение для свойства объекта, среди всех действующих его валидаторов.
        /// </summary>
        /// <param name="validators">Валидаторы, формирующие ограничение.</param>
        /// <param name="value">Значение, для которого определяются ограничения.</param>
        /// <param name="propertyName">Наименование свойства, для которого определяется ограничение.</param>
        public static int? GetPropertyMaximum(this IEnumerable<IObjectValidator> validators, object value,
            string propertyName)
        {
            if (value == null)
            {
                return null;
            }

            // The tightest maximum wins. Min on int? ignores nulls and returns null when all are
            // null or there are no validators.
            return validators.Select(validator => validator.GetPropertyMaximum(value, propertyName)).Min();
        }

        /// <summary>
        /// Получить максимальное значение для свойства объекта, среди всех действующих его валидаторов.
        /// </summary>
        /// <param name="validators">Валидаторы, формирующие ограничение.</param>
        /// <param name="value">Значение, для которого определяются ограничения.</param>
        /// <param name="propertyName">Наименование свойства, для которого определяется ограничение.</param>
        public static int? GetPropertyMaximum<T>(this IEnumerable<IObjectValidator<T>> validators, T value,
            string propertyName)
        {
            return validators.Select(validator => validator.GetPropertyMaximum(value, propertyName)).Min();
        }

        /// <summary>
        /// Получить минимальное значение для свойства объекта, среди всех действующих его валидаторов.
        /// </summary>
        /// <param name="validators">Валидаторы, формирующие ограничение.</param>
        /// <param name="value">Значение, для которого определяются ограничения.</param>
        /// <param name="propertyName">Наименование свойства, для которого определяется ограничение.</param>
        public static int? GetPropertyMinimum(this IEnumerable<IObjectValidator> validators, object value,
            string propertyName)
        {
            if (value == null)
            {
                return null;
            }

            // The tightest minimum wins, so the largest value is taken; nulls are ignored in the
            // same way.
            return validators.Select(validator => validator.GetPropertyMinimum(value, propertyName)).Max();
        }

        /// <summary>
        /// Получить минимальное значение для свойства объекта, среди всех действующих его валидаторов.
        /// </summary>
        /// <param name="validators">Валидаторы, формирующие ограничение.</param>
        /// <param name="value">Значение, для которого определяются ограничения.</param>
        /// <param name="propertyName">Наименование свойства, для которого определяется ограничение.</param>
        public static int? GetPropertyMinimum<T>(this IEnumerable<IObjectValidator<T>> validators, T value,
            string propertyName)
        {
            return validators.Select(validator => validator.GetPropertyMinimum(value, propertyName)).Max();
        }

        /// <summary>
        /// Получить набор валидаторов для заданного типа объекта.
        /// </summary>
        /// <typeparam name="T">Тип объекта, для которого следует получить набор валидаторов.</typeparam>
        public static IEnumerable<IObjectValidator<T>> GetValidators<T>()
        {
            // The cast requires every validator found for typeof(T), including those from its
            // interfaces, to implement IObjectValidator<T>, otherwise enumeration throws
            // InvalidCastException.
            return GetValidators(typeof(T)).Cast<IObjectValidator<T>>();
        }

        /// <summary>
        /// Получить набор валидаторов для заданного типа объекта.
        /// </summary>
        /// <param name="objectType">Тип объекта, для которого следует получить набор валидаторов.</param>
        public static IEnumerable<IObjectValidator> GetValidators(Type objectType)
        {
            IObjectValidator[] validators;
            lock (validatorsCache)
            {
                if (!validatorsCache.ContainsKey(objectType))
                {
                    // The sequence is turned into an array before caching so the container and
                    // Activator calls do not run again on each enumeration.
                    validatorsCache.Add(objectType, GetValidatorsInternal(objectType).ToArray());
                }

                validators = validatorsCache[objectType];
            }

            return validators;
        }

        /// <summary>
        /// Получить сообщение об ошибке, сообщаемое валидатором для заданного свойства объекта.
        /// </summary>
        /// <param name="validators">Валидаторы.</param>
        /// <param name="value">Значение, для которого определяется сообщение об ошибке.</param>
        /// <param name="propertyName">Наименование свойства, для которого определяется сообщение об ошибке.</param>
        public static string Validate(this IEnumerable<IObjectValidator> validators, object value,
            string propertyName)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // Validators run in order until the first non-empty message is found; an empty string
            // means no error.
            return validators.Select(validator => validator.Validate(value, propertyName))
                             .Where(str => !string.IsNullOrEmpty(str))
                             .FirstOrDefault() ?? string.Empty;
        }

        /// <summary>
        /// Получить сообщение об ошибке, сообщаемое валидатором для заданного свойства объекта.
        /// </summary>
        /// <param name="validators">Валидаторы.</param>
        /// <param name="value">Значение, для которого определяется сообщение об ошибке.</param>
        /// <param name="propertyName">Наименование свойства, для которого определяется сообщение об ошибке.</param>
        public static string Validate<T>(this IEnumerable<IObjectValidator<T>> validators, T value,
            string propertyName)
        {
            return validators.Select(validator => validator.Validate(value, propertyName))
                             .Where(str => !string.IsNullOrEmpty(str))
                             .FirstOrDefault() ?? string.Empty;
        }

        private static IObjectValidator CreateValidator(Type objectType)
        {
            // The attribute is read with inherit false, so a type gets a validator only when it
            // carries [Validate] itself, even though the attribute is declared as inherited.
            ValidateAttribute validateAttribute =
                            objectType.GetCustomAttributes(typeof(ValidateAttribute), false).OfType<ValidateAttribute>().FirstOrDefault();
            IObjectValidator validator = null;
            if (validateAttribute != null)
            {
                Type genericInterface = typeof(IObjectValidator<>).MakeGenericType(objectType);
                // A validator registered in the container takes precedence over DefaultValidator,
                // which is created only as a fallback.
                if (ServiceLocator.Current.IsRegistered(genericInterface))
                {
                    validator = (IObjectValidator) ServiceLocator.Current.Resolve(genericInterface);
                }
                else if (validateAttribute.DefaultValidator != null)
                {
                    // The as cast yields null when the default type is not an IObjectValidator,
                    // and that entry is dropped later.
                    validator = Activator.CreateInstance(validateAttribute.DefaultValidator) as IObjectValidator;
                }
            }

            return validator;
        }

        private static IEnumerable<IObjectValidator> GetValidatorsInternal(Type objectType)
        {
            // The type's own validator comes first, followed by those of its interfaces in the
            // order GetInterfaces returns them; this order decides which message Validate reports
            // first.
            List<IObjectValidator> validators = new List<IObjectValidator>() { CreateValidator(objectType) };
            validators.AddRange(objectType.GetInterfaces().Select(CreateValidator));

            return validators.Where(item => item != null);
        }
    }
}
