using System;
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Properties;

namespace Lantevan.WinNcc.Contracts.Validation
{
    /// <summary>
    /// Базовый класс для валидаторов объектов регистрации прикладных задач.
    /// </summary>
    /// <typeparam name="T">Тип валидируемого объекта.</typeparam>
    public abstract class AppliedTaskRegistrationValidatorBase<T> : ObjectValidatorBase<T>
    {
        /// <summary>
        /// Only a ValidationPropertyDescriptionAttribute whose Context equals this value, ignoring
        /// case, supplies the text of the licence error message.
        /// </summary>
        private const string LicenseDescriptionContext = "license";

        /// <inheritdoc/>
        public override int? GetPropertyMaximum(T value, string propertyName)
        {
            AppliedTaskRegistrationPropertyName propertyKey;

            // The limit is computed only for int properties that map to a known key and carry
            // ValidateLicenseRestrictionsAttribute; anything else falls back to the base rule.
            if (!MapPropertyName(value, propertyName, out propertyKey) ||
                !this.IsLicensed(value, propertyName) ||
                this.GetPropertyType(value, propertyName) != typeof(int))
            {
                return base.GetPropertyMaximum(value, propertyName);
            }

            AppliedTaskRegistrationValidationContext context = this.GetValidationContext(value);

            // Without a context there is no licence or usage data, so the maximum is 0, which
            // rejects every non-zero value.
            if (context == null)
            {
                return 0;
            }

            switch (propertyKey)
            {
                /* Число кластеров. */
                case AppliedTaskRegistrationPropertyName.EfficientClusterElementsCount:
                    // Each licensed maximum is the licence limit minus the registrations already
                    // counted for that key, so the remaining headroom shrinks as usage grows.
                    return GetStandardPropertyMaximum(context, propertyKey, context.LicenseInfo.LicenseInfo.AppTaskRegistrationAttributes.ClustersInVipNetClusterCount);

                /* Число дочерних серверов StateWatcher. */
                case AppliedTaskRegistrationPropertyName.StateWatcherDerivedNodesNumber:
                    return GetStandardPropertyMaximum(context, propertyKey, context.LicenseInfo.LicenseInfo.AppTaskRegistrationAttributes.ChildServersInStateWatcherCount);

                /* Число узлов StateWatcher. */
                case AppliedTaskRegistrationPropertyName.StateWatcherManagedNodesNumber:
                    return GetStandardPropertyMaximum(context, propertyKey, context.LicenseInfo.LicenseInfo.AppTaskRegistrationAttributes.NodesInStateWatcherCount);

                /* Число адресов WEB-Шлюза. */
                case AppliedTaskRegistrationPropertyName.WebGatewayAddressesNumber:
                    return GetStandardPropertyMaximum(context, propertyKey, context.LicenseInfo.LicenseInfo.AppTaskRegistrationAttributes.AddressesInWebGateCount);

                /* Шлюз IPSec — число серверных подключений. */
                case AppliedTaskRegistrationPropertyName.IPSecGatewayConnectionAmount:
                    return GetStandardPropertyMaximum(context, propertyKey, context.LicenseInfo.LicenseInfo.AppTaskRegistrationAttributes.ServerConnectionsInIpSecCount);

                /* Шлюз IPSec — число клиентских сессий. */
                case AppliedTaskRegistrationPropertyName.IPSecClientToSiteAmount:
                    return GetStandardPropertyMaximum(context, propertyKey, context.LicenseInfo.LicenseInfo.AppTaskRegistrationAttributes.ClientSessionsInIpSecCount);

                /* Ограничение числа запросов на рассылку. */
                case AppliedTaskRegistrationPropertyName.RestrictionOfDistributiveRequestsAmount:
                    // This limit comes from a fixed DTO constant rather than from the licence, but
                    // current registrations are still subtracted from it.
                    return GetStandardPropertyMaximum(context, propertyKey, NetworkObjectDto.MaxQuantityOfNetworkObjects);

                /* Ограничение количества запросов сертификатов. */
                case AppliedTaskRegistrationPropertyName.RestrictionOfСertificateRequestsAmount:
                    return GetStandardPropertyMaximum(context, propertyKey, context.LicenseInfo.LicenseInfo.GetMaximumCountOfUserCertificates());

                // Keys with no licence-based maximum keep the base behaviour.
                default:
                    return base.GetPropertyMaximum(value, propertyName);
            }
        }

        /// <inheritdoc/>
        public override int? GetPropertyMinimum(T value, string propertyName)
        {
            AppliedTaskRegistrationPropertyName propertyKey;

            // The same gate as for the maximum, so a minimum is only produced where a maximum is.
            if (!MapPropertyName(value, propertyName, out propertyKey) ||
                !this.IsLicensed(value, propertyName) ||
                this.GetPropertyType(value, propertyName) != typeof(int))
            {
                return base.GetPropertyMinimum(value, propertyName);
            }

            AppliedTaskRegistrationValidationContext context = this.GetValidationContext(value);

            // A missing context gives 0, and together with a maximum of 0 only the value 0 passes.
            if (context == null)
            {
                return 0;
            }

            switch (propertyKey)
            {
                /* Ограничение числа запросов на рассылку. */
                case AppliedTaskRegistrationPropertyName.RestrictionOfDistributiveRequestsAmount:

                /* Число адресов WEB-Шлюза. */
                case AppliedTaskRegistrationPropertyName.WebGatewayAddressesNumber:

                /* Число кластеров. */
                case AppliedTaskRegistrationPropertyName.EfficientClusterElementsCount:

                /* Число узлов StateWatcher. */
                case AppliedTaskRegistrationPropertyName.StateWatcherManagedNodesNumber:

                /* Число дочерних серверов StateWatcher. */
                case AppliedTaskRegistrationPropertyName.StateWatcherDerivedNodesNumber:
                    // These counters cannot go below zero.
                    return 0;

                /* Шлюз IPSec — число серверных подключений. */
                case AppliedTaskRegistrationPropertyName.IPSecGatewayConnectionAmount:
                    // An unlimited licence allows -1 as the lowest value; otherwise values start
                    // at 0.
                    return context.LicenseInfo.LicenseInfo.AppTaskRegistrationAttributes.ServerConnectionsInIpSecCount.IsUnlimited ? -1 : 0;

                /* Шлюз IPSec — число клиентских сессий. */
                case AppliedTaskRegistrationPropertyName.IPSecClientToSiteAmount:
                    return context.LicenseInfo.LicenseInfo.AppTaskRegistrationAttributes.ClientSessionsInIpSecCount.IsUnlimited ? -1 : 0;

                /* Ограничение количества запросов сертификатов. */
                case AppliedTaskRegistrationPropertyName.RestrictionOfСertificateRequestsAmount:
                    return context.LicenseInfo.LicenseInfo.IsUnlimitedUsersCertificates() ? -1 : 0;

                default:
                    return base.GetPropertyMinimum(value, propertyName);
            }
        }

        /// <inheritdoc/>
        public override string Validate(T value, string propertyName)
        {
            AppliedTaskRegistrationPropertyName propertyKey;
            object propertyValue;

            // A property is checked here only when it maps to a key, exists on the object and its
            // value can be read; otherwise the base validator decides.
            if (MapPropertyName(value, propertyName, out propertyKey)
                && ContainsProperty(value, propertyName)
                && GetPropertyValue(value, propertyName, out propertyValue))
            {
                return this.Validate(value, propertyValue, propertyKey, propertyName);
            }

            return base.Validate(value, propertyName);
        }

        /// <summary>
        /// Сопоставить имя свойства из метаданных с заранее определённым ключом.
        /// </summary>
        /// <param name="value">Валидируемый объект.</param>
        /// <param name="propertyName">Имя свойства из метаданных.</param>
        /// <param name="propertyKey">Ключ свойства.</param>
        protected abstract bool MapPropertyName(T value, string propertyName, out AppliedTaskRegistrationPropertyName propertyKey);

        /// <summary>
        /// Создать контекст валидации для указанного объекта.
        /// </summary>
        /// <param name="value">Объект, для которого необходимо создать контекст валидации.</param>
        protected abstract AppliedTaskRegistrationValidationContext GetValidationContext(T value);

        /// <summary>
        /// Получить значение свойства объекта по имени свойства из метаданных.
        /// </summary>
        /// <param name="value">Объект, для которого вычисляется значение свойства.</param>
        /// <param name="propertyName">Имя свойства из метаданных.</param>
        /// <param name="result">Вычисленное значение свойства.</param>
        protected abstract bool GetPropertyValue(T value, string propertyName, out object result);

        /// <summary>
        /// Определить, содержит ли объект свойство с указанным именем из метаданных.
        /// </summary>
        /// <param name="value">Проверяемый объект.</param>
        /// <param name="propertyName">Имя свойства из метаданных.</param>
        protected abstract bool ContainsProperty(T value, string propertyName);

        /// <summary>
        /// Получить тип свойства объекта по имени свойства из метаданных.
        /// </summary>
        /// <param name="value">Объект, для которого определяется тип свойства.</param>
        /// <param name="propertyName">Имя свойства из метаданных.</param>
        protected abstract Type GetPropertyType(T value, string propertyName);

        /// <summary>
        /// Получить набор метаинформации о свойстве объекта.
        /// </summary>
        /// <param name="value">Объект валидации.</param>
        /// <param name="propertyName">Имя свойства из метаданных.</param>
        protected abstract Attribute[] GetPropertyMetadata(T value, string propertyName);

        /// <summary>
        /// Получить описание для валидации свойства объекта.
        /// </summary>
        /// <param name="value">Объект, которому принадлежит свойство.</param>
        /// <param name="propertyName">Имя свойства из метаданных.</param>
        protected string GetValidationDescription(T value, string propertyName)
        {
            // Missing metadata is treated as an empty set, so a property without attributes gets
            // the generic resource text.
            ValidationPropertyDescriptionAttribute attribute =
                   (this.GetPropertyMetadata(value, propertyName) ?? new Attribute[] { })
                       .OfType<ValidationPropertyDescriptionAttribute>()
                       .FirstOrDefault(item => string.Equals(item.Context, LicenseDescriptionContext, StringComparison.InvariantCultureIgnoreCase));

            if (attribute == null)
            {
                return Resources.RoleParameterRegistrationCount;
            }

            return attribute.Description;
        }

        /// <summary>
        /// Определить, лицензируется ли свойство объекта.
        /// </summary>
        /// <param name="value">Объект валидации.</param>
        /// <param name="propertyName">Имя свойства из метаданных.</param>
        protected bool IsLicensed(T value, string propertyName)
        {
            /* Свойство лицензируется, если в метаданных есть соответствующий атрибут. */
            return (this.GetPropertyMetadata(value, propertyName) ?? new Attribute[] { })
                       .OfType<ValidateLicenseRestrictionsAttribute>().Any();
        }

        /// <summary>
        /// Получить общее ограничение для количества объектов регистрации свойств прикладных задач в лицензии,
        /// которые доступны системе, за вычетом количества зарегистрированных в системе объектов регистрации свойств.
        /// </summary>
        /// <param name="context">Контекст валидации.</param>
        /// <param name="property">Свойство прикладной задачи.</param>
        /// <param name="licenseRestriction">Ограничение количества объектов, установленное лицензией.</param>
        private static int GetStandardPropertyMaximum(AppliedTaskRegistrationValidationContext context, AppliedTaskRegistrationPropertyName property, Lantevan.WinNcc.Contracts.License.Sections.LicenseValue licenseRestriction)
        {
            // The statistics dictionary must hold an entry for every key that reaches here,
            // otherwise the indexer throws.
            int registrations = context.Statistics.AppliedTaskPropertyRegistrationsCount[property];
            // The subtraction is done on LicenseValue, so whatever rules that type has for
            // unlimited values apply instead of plain int arithmetic. IntValue then converts the
            // result back to an int.
            return (licenseRestriction - Lantevan.WinNcc.Contracts.License.Sections.LicenseValue.FromInt(registrations)).IntValue;
        }

        private string GetLicenseError(T value, string propertyName)
        {
            string message = Resources.GreaterThanAllowedInLicense;
            string description = this.GetValidationDescription(value, propertyName);
            // The resource string is a format with one placeholder, filled with the property's
            // licence description.
            return string.Format(message, description);
        }

        private string Validate(T value, object propertyValue, AppliedTaskRegistrationPropertyName propertyKey, string propertyName)
        {
            switch (propertyKey)
            {
                case AppliedTaskRegistrationPropertyName.OpenInternetServerSign:
                {
                    string openInternetSign = propertyValue.ToString();

                    // Only the exact uppercase strings "H" and "P" are accepted; the comparison is
                    // case-sensitive.
                    if (openInternetSign != "H" && openInternetSign != "P")
                    {
                        return Resources.WrongFormatOfOpenInternetSign;
                    }

                    break;
                }

                default:
                {
                    AppliedTaskRegistrationValidationContext context = this.GetValidationContext(value);

                    // Without a context, or for a property without the licence attribute, no
                    // licence check is made and the value passes.
                    if (context == null || !this.IsLicensed(value, propertyName))
                    {
                        break;
                    }

                    // A boxed value of any other numeric type, such as long or short, is rejected
                    // rather than converted.
                    if (propertyValue.GetType() != typeof(int))
                    {
                        return Resources.WrongTypeOfRoleRegistrationProperty;
                    }

                    int number = (int)propertyValue;
                    // If no bound is produced, ±999999 acts as a practical limit on that side.
                    int minValue = this.GetPropertyMinimum(value, propertyName) ?? -999999;
                    int maxValue = this.GetPropertyMaximum(value, propertyName) ?? 999999;

                    // Zero always passes, even when the remaining headroom is 0 or negative.
                    if (number == 0)
                    {
                        break;
                    }

                    // Both bounds are inclusive. For example, with a licence limit of 10 and 7
                    // registrations, 1 to 3 pass and 4 fails.
                    if (number < minValue || number > maxValue)
                    {
                        return this.GetLicenseError(value, propertyName);
                    }

                    break;
                }
            }

            return string.Empty;
        }
    }
}
