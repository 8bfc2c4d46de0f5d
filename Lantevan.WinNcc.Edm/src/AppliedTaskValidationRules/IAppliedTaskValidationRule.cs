namespace Lantevan.WinNcc.Edm.AppliedTaskValidationRules
{
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;

    /// <summary>
    /// Интерфейс валидации <see cref="AppliedTaskRegistration"/> по свойству
    /// </summary>
    public interface IAppliedTaskValidationRule
    {
        /// <summary>
        /// Количество заполняемых в данном правиле свойств
        /// </summary>
        int AmountOfProperties { get; }

        /// <summary>
        /// Устанавливает все свойства для реализации правила в значения по умолчанию
        /// </summary>
        /// <param name="repository">Репозитори</param>
        /// <param name="registration">Регистрация</param>
        void SetDefaultValuesForAllUnSetProperties(IEntityRepository repository, AppliedTaskRegistration registration);

        /// <summary>
        /// Возвращает значение по умолчанию для свойства
        /// </summary>
        /// <param name="propertyName">Свойство</param>
        /// <returns>Значение по умолчанию</returns>
        string GetDefaultValueForProperty(AppliedTaskRegistrationPropertyName propertyName);

        /// <summary>
        /// Валидация <paramref name="registration"/> по <paramref name="propertyName"/> относительно номера задачи <paramref name="taskCode"/> и репозитория <paramref name="repository"/>
        /// </summary>
        /// <param name="repository">Репозиторий</param>
        /// <param name="registration">Регистрация</param>
        /// <param name="taskCode">Код задачи</param>
        /// <param name="propertyName">Свойство для валидации</param>
        /// <param name="propertyValue">Значение</param>
        /// <returns>Результат валидации</returns>
        ValidationResults Validate(IEntityRepository repository, AppliedTaskRegistration registration, AppliedTaskNumber taskCode, AppliedTaskRegistrationPropertyName propertyName, string propertyValue);
    }
}
