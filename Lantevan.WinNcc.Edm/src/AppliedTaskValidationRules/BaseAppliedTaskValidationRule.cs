/*
 * Defines the shared flow for rules that check the extra scalar properties of an applied-task
 * registration. A subclass supplies a map from property name to validator, and this class uses
 * that map both to fill unset properties with defaults and to validate one property value at a
 * time. GetValidators is called again on every operation, so subclasses may compute limits from
 * the repository and the current registration. Each subclass also states how many scalar
 * properties a filled registration must hold.
 */
namespace Lantevan.WinNcc.Edm.AppliedTaskValidationRules
{
    #region

    using System.Collections.Generic;

    using Contracts;
    using Contracts.Enumerations;
    using Contracts.Validation;

    using Lantevan.WinNcc.Exceptions;

    using Properties;

    #endregion

    public abstract class BaseAppliedTaskValidationRule : IAppliedTaskValidationRule
    {
        #region Constants

        /// <summary>
        /// Used when a subclass does not override AmountOfProperties, so one scalar property is
        /// expected.
        /// </summary>
        private const int DefaultAmountOfProperties = 1;

        #endregion

        #region Constructors and Destructors

        protected BaseAppliedTaskValidationRule(ILicenseContainer licenseContainer)
        {
            this.LicenseContainer = licenseContainer;
        }

        #endregion

        #region Properties

        public virtual int AmountOfProperties
        {
            get
            {
                return DefaultAmountOfProperties;
            }
        }

        protected ILicenseContainer LicenseContainer { get; private set; }

        #endregion

        #region Public Methods and Operators

        public abstract string GetDefaultValueForProperty(
            AppliedTaskRegistrationPropertyName propertyName);

        /// <inheritdoc />
        /// <exception cref="BusinessRuleException">
        ///     Throws if something wrong with properties
        ///     <see name="AppliedTaskRegistration.IsProperriesNumberSettedCorrect" />
        /// </exception>
        public virtual void SetDefaultValuesForAllUnSetProperties(
            IEntityRepository repository, AppliedTaskRegistration registration)
        {
            // A null registration is ignored: no defaults are filled and the count is not checked.
            if (registration == null)
            {
                return;
            }

            var validators = this.GetValidators(repository, registration);

            foreach (var validatorPair in validators)
            {
                // Each validator decides whether its property is missing and writes its own
                // default through the registration, using the repository passed along.
                validatorPair.Value.SetDefaultValueIfNeeds(validatorPair.Key, registration, repository);
            }

            // This check runs only after defaults are filled, so the registration must end with
            // exactly AmountOfProperties scalar properties. For example, a rule expecting 2 that
            // finds 3 throws.
            if (registration.AllScalarProperties.Count != this.AmountOfProperties)
            {
                throw new BusinessRuleException(Resources.WrongNumberOfAdditionalRoleRegistrationAttributes);
            }
        }

        /// <inheritdoc />
        public virtual ValidationResults Validate(
            IEntityRepository repository, 
            AppliedTaskRegistration registration,
            AppliedTaskNumber taskCode, 
            AppliedTaskRegistrationPropertyName propertyName, 
            string propertyValue)
        {
            var results = new ValidationResults();

            var validators = this.GetValidators(repository, registration);

            // A property name missing from this rule's map is reported as a business error, naming
            // the property and the task code, rather than thrown.
            if (validators.ContainsKey(propertyName))
            {
                validators[propertyName].ValidateProperty(taskCode, propertyName, propertyValue, results);
            }
            else
            {
                results.AddError(
                    string.Format(Resources.PropertyCannotBeSetForRole, propertyName, taskCode),
                    ExceptionType.BusinessRuleError);
            }

            return results;
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Gets the validators for registration property
        /// </summary>
        protected abstract IDictionary<AppliedTaskRegistrationPropertyName, IPropertyValidator> GetValidators(
            IEntityRepository repository, AppliedTaskRegistration registration);

        #endregion
    }
}
