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
    /// The applied task validation rule for IPSec Gateway Connection
    /// </summary>
    [AppliedTaskArray(AppliedTaskNumber.IPSecGatewayConnection)]
    public class IPSecGatewayConnectionAppliedTaskValidationRule : BaseAppliedTaskValidationRule
    {
        #region Constants

        /// <summary>
        /// The amount of ip sec gateway connection left border.
        /// </summary>
        private const int AmountOfIPsecGatewayConnectionLeftBorder = -1;

        /// <summary>
        /// The default ip sec шлюз коннектион.
        /// </summary>
        private const int DefaultIPsecGatewayConnectionElements = 0;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="IPSecGatewayConnectionAppliedTaskValidationRule"/> class.
        /// </summary>
        /// <param name="licenseContainer">
        /// The license container.
        /// </param>
        public IPSecGatewayConnectionAppliedTaskValidationRule(ILicenseContainer licenseContainer)
            : base(licenseContainer)
        {
        }

        #endregion

        #region Public Methods and Operators

        /// <inheritdoc />
        public override ValidationResults Validate(IEntityRepository repository, AppliedTaskRegistration registration, AppliedTaskNumber taskCode, AppliedTaskRegistrationPropertyName propertyName, string propertyValue)
        {
            if (propertyName == AppliedTaskRegistrationPropertyName.IPSecGatewayConnectionAmount)
            {
                int valueAsInt;
                int.TryParse(propertyValue, out valueAsInt);
                // Same rule as for client sessions: -1 is accepted only when the licence gives an
                // unlimited server connection count; bad text parses to 0 and goes to the base
                // check.
                if (valueAsInt == AmountOfIPsecGatewayConnectionLeftBorder
                    && !this.LicenseContainer.LicenseInfo.AppTaskRegistrationAttributes.ServerConnectionsInIpSecCount.IsUnlimited)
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

            // Values other than -1, and other properties, are checked by the registered validator.
            return base.Validate(repository, registration, taskCode, propertyName, propertyValue);
        }

        /// <inheritdoc />
        public override string GetDefaultValueForProperty(AppliedTaskRegistrationPropertyName propertyName)
        {
            if (propertyName == AppliedTaskRegistrationPropertyName.IPSecGatewayConnectionAmount)
            {
                return DefaultIPsecGatewayConnectionElements.ToString();
            }

            throw new ArgumentException(string.Format(Resources.PropertyWithNameNotFound, propertyName));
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
            // Foreign networks are not bound by this licence count, so their border is
            // int.MaxValue.
            var amountOfNetworkObjectRightBorder = registration.NetworkNode.Network.IsOwnNetwork
                                                       ? this.GetAmountOfIPSecGatewayConnectionAmountRightBorder(repository, registration)
                                                       : int.MaxValue;

            return new Dictionary<AppliedTaskRegistrationPropertyName, IPropertyValidator>
                   {
                       {
                           AppliedTaskRegistrationPropertyName.IPSecGatewayConnectionAmount, 
                           new IntegerPropertyValidator(DefaultIPsecGatewayConnectionElements, AmountOfIPsecGatewayConnectionLeftBorder, amountOfNetworkObjectRightBorder)
                       }
                   };
        }

        /// <summary>
        /// Gets the amount of ip sec ip sec шлюз connection amount right border
        /// </summary>
        /// <param name="repository">The repository</param>
        /// <param name="registration">The registration</param>
        private int GetAmountOfIPSecGatewayConnectionAmountRightBorder(IEntityRepository repository, AppliedTaskRegistration registration)
        {
            var networkNumber = this.LicenseContainer.LicenseInfo.NetworkInformation.NetworkNumber;
            var amountOfSettedIPSecGatewayConnectionProperties =
                repository.GetAmountOfAdditionalProperties(
                    AppliedTaskRegistrationPropertyName.IPSecGatewayConnectionAmount, networkNumber, registration.NetworkNode);

            // Remaining allowance is the licence's server connection count minus the amount
            // already set in the network; 10 allowed with 4 set leaves 6.
            var amountOfIPSecGatewayConnectionDelta = this.LicenseContainer.LicenseInfo.AppTaskRegistrationAttributes.ServerConnectionsInIpSecCount - LicenseValue.FromInt(amountOfSettedIPSecGatewayConnectionProperties);
            return amountOfIPSecGatewayConnectionDelta.IntValue;
        }

        #endregion
    }
}
