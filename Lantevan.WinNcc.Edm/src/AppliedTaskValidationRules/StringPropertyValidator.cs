/*
 * Checks a string parameter against a fixed list of allowed values, and fills in a default when
 * the registration has no value yet.
 */
using System;
using System.Linq;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Metadata;
using Lantevan.WinNcc.Edm.Properties;

namespace Lantevan.WinNcc.Edm.AppliedTaskValidationRules
{
    internal class StringPropertyValidator : IPropertyValidator
    {
        #region Constructors

        public StringPropertyValidator(StringMetadata defaultValue, string[] allowedValues)
        {
            this.defaultValue = defaultValue;
            this.allowedValues = allowedValues;
        }

        #endregion

        #region IPropertyValidator

        public void SetDefaultValueIfNeeds(AppliedTaskRegistrationPropertyName propertyName, AppliedTaskRegistration registration, IEntityRepository repository)
        {
            // Only a missing value is replaced; an existing one stays, even if it is not in the
            // allowed list.
            if (registration[propertyName] == null)
            {
                registration.SetProperty(propertyName, defaultValue, repository);
            }
        }

        public void ValidateProperty(AppliedTaskNumber taskCode, AppliedTaskRegistrationPropertyName propertyName, string propertyValue, ValidationResults results)
        {
            // Matching uses ordinal comparison that ignores case, so "Yes" passes when "yes" is
            // allowed; a miss adds a CustomError naming the parameter, the task number and the
            // value.
            if (!allowedValues.Contains(propertyValue, StringComparer.OrdinalIgnoreCase))
            {
                results.AddError(
                    string.Format(Resources.NodeRegistrationParameterCannotHaveValue, propertyName, (int)taskCode, propertyValue),
                    ExceptionType.CustomError);
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Both fields are set only by the constructor, and the array is stored as passed.
        /// </summary>
        private readonly string[] allowedValues;
        private readonly StringMetadata defaultValue;

        #endregion
    }
}
