namespace Lantevan.WinNcc.EntityTranslators
{
    #region

    using System;
    using System.Linq;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.Exceptions;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Edm;

    using Unity;

    #endregion

    /// <summary>Расширения для <see cref="IUnityContainer"/> для создания трансляторов сущностей ЦУС</summary>
    public static class ServiceLocatorExtesionsForTranslators
    {
        /// <summary>
        /// Parameter name reported in ArgumentException so callers see which argument was rejected.
        /// </summary>
        private const string TypeParameterName = "type";

        private static readonly Type BaseDtoType = typeof(BaseDto);

        private static readonly Type EntityKeyObjectType = typeof(EntityKeyObject);

        private static readonly Type EntityObjectType = typeof(System.Data.Entity.Core.Objects.DataClasses.EntityObject);

        /// <summary>Создает транслятор согласно типу DTO ЦУС</summary>
        /// <param name="serviceLocator">Контейнер</param>
        /// <param name="type">Тип объекта DTO ЦУС</param>
        /// <returns>Созданный транслятор</returns>
        /// <exception cref="ArgumentException"><paramref name="type"/> не унаследован от <see cref="BaseDto"/></exception>
        public static IBaseTranslator CreateTranslator(this IUnityContainer serviceLocator, Type type)
        {
            // Accepts DTO types and EntityObject-based entity types; anything else has no
            // translator.
            if (!BaseDtoType.IsAssignableFrom(type) && !EntityObjectType.IsAssignableFrom(type))
            {
                throw new ArgumentException("Для типа " + type.FullName + " нет транслятора.", TypeParameterName);
            }

            // Translators are registered under the short type name, so a DTO and an entity with
            // the same Name resolve to the same registration.
            return CreateTranslator(serviceLocator, type.Name);
        }

        /// <summary>Создает транслятор согласно типу объекта DTO ЦУС</summary>
        /// <param name="serviceLocator">Контейнер</param>
        /// <param name="domainType">Тип объекта DTO ЦУС</param>
        /// <returns>Созданный транслятор</returns>
        /// <exception cref="TransaltorCannotBeCreatedException">Для типа <paramref name="domainType"/> нет транслятора</exception>
        public static IBaseTranslator CreateTranslator(this IUnityContainer serviceLocator, DomainModel domainType)
        {
            // The enum member name is used as the registration name and must match it exactly.
            return CreateTranslator(serviceLocator, domainType.ToString());
        }
        /// <summary>Создает транслятор согласно типу Edm модели</summary>
        /// <param name="serviceLocator">Контейнер</param>
        /// <param name="type">Тип объекта Edm модели</param>
        /// <returns>Созданный транслятор</returns>
        /// <exception cref="ArgumentException"><paramref name="type"/> не унаследован от <see cref="BaseDto"/></exception>
        public static IBaseTranslator2 CreateTranslator2(this IUnityContainer serviceLocator, Type type)
        {
            // Unlike CreateTranslator, the entity side here is EntityKeyObject, so the two methods
            // accept different entity types.
            if (!BaseDtoType.IsAssignableFrom(type) && !EntityKeyObjectType.IsAssignableFrom(type))
            {
                throw new ArgumentException("Для типа " + type.FullName + " нет транслятора.", TypeParameterName);
            }

            return CreateTranslator2(serviceLocator, type.Name);
        }

        /// <summary>Создает транслятор согласно типу объекта Edm модели</summary>
        /// <param name="serviceLocator">Контейнер</param>
        /// <param name="domainType">Тип объекта Edm модели</param>
        /// <returns>Созданный транслятор</returns>
        /// <exception cref="TransaltorCannotBeCreatedException">Для типа <paramref name="domainType"/> нет транслятора</exception>
        public static IBaseTranslator2 CreateTranslator2(this IUnityContainer serviceLocator, DomainModel domainType)
        {
            // The enum member name must match the IBaseTranslator2 registration name.
            return CreateTranslator2(serviceLocator, domainType.ToString());
        }


        private static IBaseTranslator CreateTranslator(this IUnityContainer serviceLocator, string name)
        {
            try
            {
                // Returns null when no IBaseTranslator is registered under this name, so an
                // unknown type yields null instead of a resolution exception; callers must check
                // for null.
                if (serviceLocator.Registrations.All(item => !ReferenceEquals(item.RegisteredType, typeof(IBaseTranslator)) || item.Name != name))
                {
                    return null;
                }

                // Any failure while the container builds the translator, such as a null
                // constructor dependency, is logged and wrapped below.
                return serviceLocator.Resolve<IBaseTranslator>(name);
            }
            catch (Exception e)
            {
                WinNccLogger.WriteError(e, "Infrastructure");
                // The original exception is kept as the inner exception.
                throw new TransaltorCannotBeCreatedException($"Не удалось создать транслятор для типа '{name}'", e);
            }
        }

        private static IBaseTranslator2 CreateTranslator2(this IUnityContainer serviceLocator, string name)
        {
            try
            {
                // Same registration check as above, but against IBaseTranslator2; a name
                // registered only for the other interface returns null.
                if (serviceLocator.Registrations.All(item => !ReferenceEquals(item.RegisteredType, typeof(IBaseTranslator2)) || item.Name != name))
                {
                    return null;
                }
                return serviceLocator.Resolve<IBaseTranslator2>(name);
            }
            catch (Exception e)
            {
                WinNccLogger.WriteError(e, "Infrastructure");
                // Logged before rethrow so the cause is recorded even if the caller handles the
                // wrapper.
                throw new TransaltorCannotBeCreatedException($"Не удалось создать транслятор для типа '{name}'", e);
            }
        }
    }
}
