/*
 * Validates the IpAddress property of DNS and WINS registrations as a semicolon-separated list,
 * checking each address with IpAddressValidator. When the property is missing, it fills it with a
 * fixed StringMetadata default.
 */
namespace Lantevan.WinNcc.Edm.AppliedTaskValidationRules
{
    using System;

    using Contracts;
    using Contracts.Enumerations;
    using Contracts.Metadata;
    using Contracts.Validation;

    using Properties;

    /// <summary>
    /// The ip address for dns or wins property validator.
    /// </summary>
    public class IpAddressForDnsOrWinsPropertyValidator : IPropertyValidator
    {
        #region Fields

        /// <summary>
        /// Значение по умолчанию
        /// </summary>
        private readonly StringMetadata defaultValue;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="IpAddressForDnsOrWinsPropertyValidator"/> class.
        /// </summary>
        /// <param name="defaultValue">
        /// The default value.
        /// </param>
        public IpAddressForDnsOrWinsPropertyValidator(StringMetadata defaultValue)
        {
            this.defaultValue = defaultValue;
            // A null default is replaced by an empty string value, so SetDefaultValueIfNeeds never
            // stores null.
            if (this.defaultValue == null)
            {
                this.defaultValue = new StringMetadata { Value = string.Empty };
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <inheritdoc />
        public void SetDefaultValueIfNeeds(AppliedTaskRegistrationPropertyName propertyName, AppliedTaskRegistration registration, IEntityRepository repository)
        {
            if (registration[propertyName] == null)
            {
                // The same StringMetadata instance held in the field is passed each time this
                // validator fills a property.
                registration.SetProperty(propertyName, this.defaultValue, repository);
            }
        }

        /// <inheritdoc />
        public void ValidateProperty(AppliedTaskNumber taskCode, AppliedTaskRegistrationPropertyName propertyName, string propertyValue, ValidationResults results)
        {
            // Any task other than DNS or WINS, or any property other than IpAddress, is an
            // argument error and stops further checks.
            if ((taskCode != AppliedTaskNumber.ServerDNS && taskCode != AppliedTaskNumber.ServerWINS)
                || propertyName != AppliedTaskRegistrationPropertyName.IpAddress)
            {
                results.AddError(Resources.RoleTypeDoesNotMeetsSelectedProperty, ExceptionType.ArgumentError);
                return;
            }

            // An empty list is valid, which lets the empty default pass.
            if (string.IsNullOrEmpty(propertyValue))
            {
                return;
            }

            var splittedValue = propertyValue.Split(';');
            foreach (var ipAddress in splittedValue)
            {
                if (!string.IsNullOrEmpty(ipAddress) && !IpAddressValidator.Validate(ipAddress))
                {
                    results.AddError(Resources.IPAddressError, ExceptionType.ArgumentError);
                    break;
                }
            }
        }

        #endregion
    }
}
