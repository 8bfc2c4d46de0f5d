/*
 * Holds the task registration wizard's values in a caller-supplied dictionary keyed by
 * AppliedTaskRegistrationPropertyName, and adds a validation context. The Validate attribute names
 * the validator that reads these values together with that context.
 */
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Validation;
using Lantevan.WinNcc.Models.Validation;

namespace Lantevan.WinNcc.Models
{
    /// <summary>
    /// Объект для хранения данных для мастера регистрации задания
    /// </summary>
    /// <seealso cref="Lantevan.WinNcc.Models.Validation.AppliedTaskRegistrationPropertiesValidator"/>
    [Validate(DefaultValidator = typeof(AppliedTaskRegistrationPropertiesValidator))]
    public class AppliedTaskRegistrationProperties : EnumDynamicDictionaryMapper<AppliedTaskRegistrationPropertyName, object>
    {
        /// <summary>
        /// Конструктор класса <see cref="AppliedTaskRegistrationProperties"/>
        /// </summary>
        /// <param name="wrappedDictionary">Словарь - оболочка</param>
        public AppliedTaskRegistrationProperties(Dictionary<AppliedTaskRegistrationPropertyName, object> wrappedDictionary)
            : base(wrappedDictionary)
        {
        }

        /// <summary>
        /// Null until assigned, and then the validator has no context to use.
        /// </summary>
        private AppliedTaskRegistrationValidationContext validationContext;

        /// <summary>
        /// Контекст проверки
        /// </summary>
        public AppliedTaskRegistrationValidationContext ValidationContext
        {
            get
            {
                return validationContext;
            }

            set
            {
                validationContext = value;
                // Notifies on every assignment with no equality check, so setting the same context
                // twice raises two notifications.
                Notify(() => ValidationContext);
            }
        }
    }
}
