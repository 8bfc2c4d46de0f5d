namespace Lantevan.WinNcc.Edm.AppliedTaskValidationRules
{
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;

    /// <summary>
    /// Валидатор свойства
    /// </summary>
    public interface IPropertyValidator
    {
        /// <summary>
        /// Устанавливает свойство по умолчанию, в случае если таковое было определено
        /// </summary>
        /// <param name="propertyName">Свойство</param>
        /// <param name="registration">Договор</param>
        /// <param name="repository">Репозиторий</param>
        void SetDefaultValueIfNeeds(AppliedTaskRegistrationPropertyName propertyName, AppliedTaskRegistration registration, IEntityRepository repository);

        /// <summary>
        /// Валидация значения <paramref name="propertyValue"/> свойства <paramref name="propertyName"/> кода задачи <paramref name="taskCode"/>
        /// </summary>
        /// <param name="taskCode">Код задачи</param>
        /// <param name="propertyName">Свойство для валидации</param>
        /// <param name="propertyValue">Значение</param>
        /// <param name="results">Результат</param>
        void ValidateProperty(AppliedTaskNumber taskCode, AppliedTaskRegistrationPropertyName propertyName, string propertyValue, ValidationResults results);
    }
}
