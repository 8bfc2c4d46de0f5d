namespace Lantevan.WinNcc.Edm.AppliedTaskValidationRules
{
    #region

    using System;
    using System.Collections.Generic;

    using Contracts;
    using Contracts.Enumerations;
    using Contracts.License.Sections;

    using Properties;

    #endregion

    /// <summary>
    /// The IPSec client to site applied task validation rule.
    /// </summary>
    [AppliedTaskArray(AppliedTaskNumber.IPSecClientToSite)]
    public class IPSecClientToSiteAppliedTaskValidationRule : BaseAppliedTaskValidationRule
    {
        #region Constants

        /// <summary>
        /// The amount of ip sec клиент коннектион left border.
        /// </summary>
        private const int AmountOfIPSecClientToSiteLeftBorder = -1;

        /// <summary>
        /// The default ip sec клиент коннектион.
        /// </summary>
        private const int DefaultIPSecClientToSiteElements = 0;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="IPSecClientToSiteAppliedTaskValidationRule"/> class.
        /// </summary>
        /// <param name="licenseContainer">
        /// The license container.
        /// </param>
        public IPSecClientToSiteAppliedTaskValidationRule(ILicenseContainer licenseContainer)
            : base(licenseContainer)
        {
        }

        #endregion

        #region Public Methods and Operators

        /// <inheritdoc />
        public override string GetDefaultValueForProperty(AppliedTaskRegistrationPropertyName propertyName)
        {
            if (propertyName == AppliedTaskRegistrationPropertyName.IPSecClientToSiteAmount)
            {
                return DefaultIPSecClientToSiteElements.ToString();
            }

            throw new ArgumentException(string.Format(Resources.PropertyWithNameNotFound, propertyName));
        }

        /// <inheritdoc />
        public override ValidationResults Validate(IEntityRepository repository, AppliedTaskRegistration registration, AppliedTaskNumber taskCode, AppliedTaskRegistrationPropertyName propertyName, string propertyValue)
        {
            if (propertyName == AppliedTaskRegistrationPropertyName.IPSecClientToSiteAmount)
            {
                int valueAsInt;
                // A failed parse leaves zero, which does not match -1, so bad text falls through
                // to the base check, which reports it as not a number.
                int.TryParse(propertyValue, out valueAsInt);
                // -1 is the lower border of the range and passes the base check only when the
                // licence gives an unlimited client session count.
                if (valueAsInt == AmountOfIPSecClientToSiteLeftBorder
                    && !this.LicenseContainer.LicenseInfo.AppTaskRegistrationAttributes.ClientSessionsInIpSecCount.IsUnlimited)
                {
                    // We do not want to up limit of distributives from 0 to -1, if license is not support this 
                    var results = new ValidationResults();
                    results.AddError(
                        string.Format(
                            Resources.ParameterValueForRoleIsNotInRange, propertyName, taskCode),
                        ExceptionType.BusinessRuleError);
                    return results;
                }
            }

            // All other values, and all other property names, go through the normal validator
            // lookup.
            return base.Validate(repository, registration, taskCode, propertyName, propertyValue);
        }

        #endregion

        #region Methods

        /// <summary>
        /// The get validators.
        /// </summary>
        /// <param name="repository">
        /// The repository.
        /// </param>
        /// <param name="registration">
        /// The registration.
        /// </param>
        /// <returns>
        /// The <see cref="IDictionary"/>.
        /// </returns>
        protected override IDictionary<AppliedTaskRegistrationPropertyName, IPropertyValidator> GetValidators(IEntityRepository repository, AppliedTaskRegistration registration)
        {
            // Only the own network is limited by the licence; other networks get int.MaxValue as
            // the upper border.
            var amountOfNetworkObjectRightBorder = registration.NetworkNode.Network.IsOwnNetwork
                                                       ? this.GetAmountOfIPSecClientToSiteRightBorder(repository, registration)
                                                       : int.MaxValue;

            return new Dictionary<AppliedTaskRegistrationPropertyName, IPropertyValidator>
                   {
                       {
                           AppliedTaskRegistrationPropertyName.IPSecClientToSiteAmount, 
                           new IntegerPropertyValidator(DefaultIPSecClientToSiteElements, AmountOfIPSecClientToSiteLeftBorder, amountOfNetworkObjectRightBorder)
                       }
                   };
        }

        /// <summary>
        /// Gets the amount of ip sec ip sec client to site amount right border
        /// </summary>
        /// <param name="repository">The repository</param>
        /// <param name="registration">The registration</param>
        private int GetAmountOfIPSecClientToSiteRightBorder(IEntityRepository repository, AppliedTaskRegistration registration)
        {
            var networkNumber = this.LicenseContainer.LicenseInfo.NetworkInformation.NetworkNumber;
            var amountOfSettedIPSecClientToSiteProperties =
                repository.GetAmountOfAdditionalProperties(
                    AppliedTaskRegistrationPropertyName.IPSecClientToSiteAmount, 
                    networkNumber, 
                    registration.NetworkNode);

            // Remaining allowance is the licence count minus the amount already set in the
            // network. A licence of 50 with 20 set gives 30. LicenseValue arithmetic is used so
            // the licence limit and the used amount go through its subtraction rather than plain
            // int maths.
            var amountOfIPSecClientToSiteDelta =
                this.LicenseContainer.LicenseInfo.AppTaskRegistrationAttributes.ClientSessionsInIpSecCount
                - LicenseValue.FromInt(amountOfSettedIPSecClientToSiteProperties);
            return amountOfIPSecClientToSiteDelta.IntValue;
        }

        #endregion
    }
}
