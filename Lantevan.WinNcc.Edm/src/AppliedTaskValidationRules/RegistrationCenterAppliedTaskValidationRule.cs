/*
 * Rule for the registration center task, which carries two integer limits: one on distributive
 * requests and one on certificate requests, each defaulting to 100. For nodes in the own network,
 * the upper border of each is what remains after subtracting the amount the repository reports for
 * the licensed network from a maximum. That maximum is a fixed network-object maximum for
 * distributives and the license's user certificate maximum for certificates; nodes in other
 * networks get int.MaxValue. Validate adds a license check for certificates before deferring to
 * the base flow, which rebuilds these borders from the repository on every call.
 */
namespace Lantevan.WinNcc.Edm.AppliedTaskValidationRules
{
    #region

    using System;
    using System.Collections.Generic;

    using Contracts;
    using Contracts.Dto;
    using Contracts.Enumerations;
    using Contracts.License.Sections;

    using Properties;

    #endregion

    /// <summary>
    ///     Has all logic for validation of Registration center role
    /// </summary>
    [AppliedTaskArray(AppliedTaskNumber.RC)]
    public class RegistrationCenterAppliedTaskValidationRule : BaseAppliedTaskValidationRule
    {
        #region Constants

        /// <summary>
        ///     Left border of amount certificates for Registration center
        /// </summary>
        private const int AmountOfCertificatesLeftBorder = -1;

        /// <summary>
        ///     Left border of amount dispenses for Registration center
        /// </summary>
        private const int AmountOfDistributivesLeftBorder = 0;

        /// <summary>
        ///     Default value for amount of certificates
        /// </summary>
        private const int DefaultAmountOfCertificates = 100;

        /// <summary>
        ///     Default value for amount of dispenses
        /// </summary>
        private const int DefaultAmountOfDistributives = 100;

        /// <summary>
        ///     Default amount of properties
        /// </summary>
        private const int DefaultAmountOfProperties = 2;

        #endregion

        #region Constructors and Destructors

        public RegistrationCenterAppliedTaskValidationRule(ILicenseContainer licenseContainer)
            : base(licenseContainer)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Two, one per validator entry. The base class throws if a filled registration holds a
        /// different count.
        /// </summary>
        public override int AmountOfProperties
        {
            get
            {
                return DefaultAmountOfProperties;
            }
        }

        #endregion

        #region Public Methods and Operators

        public override string GetDefaultValueForProperty(
            AppliedTaskRegistrationPropertyName propertyName)
        {
            // Only the two restriction properties have defaults; any other name throws
            // ArgumentException.
            switch (propertyName)
            {
                case AppliedTaskRegistrationPropertyName.RestrictionOfDistributiveRequestsAmount:
                    return DefaultAmountOfDistributives.ToString();
                case AppliedTaskRegistrationPropertyName.RestrictionOfСertificateRequestsAmount:
                    return DefaultAmountOfCertificates.ToString();
                default:
                    throw new ArgumentException(string.Format(Resources.PropertyWithNameNotFound, propertyName));
            }
        }

        public override ValidationResults Validate(
            IEntityRepository repository, AppliedTaskRegistration registration, 
            AppliedTaskNumber taskCode, AppliedTaskRegistrationPropertyName propertyName, string propertyValue)
        {
            // Only the certificate property gets this extra check. The distributive property
            // rejects -1 through its left border of 0 in the integer validator.
            if (propertyName == AppliedTaskRegistrationPropertyName.RestrictionOfСertificateRequestsAmount)
            {
                int valueAsInt;
                // A parse failure leaves valueAsInt at 0, so the value falls through to base
                // validation, which reports it as not a number.
                int.TryParse(propertyValue, out valueAsInt);
                // For certificates, -1 is accepted only when the license allows unlimited user
                // certificates; otherwise one error is returned at once and the range check is
                // skipped. Other values, including other negatives, go to the integer validator,
                // where anything below -1 is out of range.
                if (valueAsInt == AmountOfCertificatesLeftBorder
                    && !this.LicenseContainer.LicenseInfo.IsUnlimitedUsersCertificates())
                {
                    // We do not want to up limit of certificates from 0 to -1, if license is not support this 
                    var results = new ValidationResults();
                    results.AddError(
                        string.Format(Resources.ParameterValueForRoleCanBeSetNegativeIfCertificateRequestIsZero,
                                      propertyName, taskCode),
                        ExceptionType.BusinessRuleError);
                    return results;
                }
            }

            // Reached in every other case. The base class looks up this property's validator in
            // the map that GetValidators builds.
            return base.Validate(repository, registration, taskCode, propertyName, propertyValue);
        }

        #endregion

        #region Methods

        /// <inheritdoc />
        protected override IDictionary<AppliedTaskRegistrationPropertyName, IPropertyValidator> GetValidators(
            IEntityRepository repository, AppliedTaskRegistration registration)
        {
            // Both borders read the repository only for own-network nodes. For any other network
            // they are int.MaxValue, so only the left borders and numeric parsing constrain the
            // values.
            var isOwnNetwork = registration.NetworkNode.Network.IsOwnNetwork;
            var amountOfDistributivesRightBorder = isOwnNetwork
                                                       ? this.GetAmountOfDistributivesRightBorder(repository, registration.NetworkNode)
                                                       : int.MaxValue;
            var amountOfCertificatesRightBorder = isOwnNetwork
                                                      ? this.GetAmountOfCertificatesRightBorder(repository, registration.NetworkNode)
                                                      : int.MaxValue;

            // The left borders differ: certificates may go down to -1, while distributives may go
            // down only to 0. When filled, each default of 100 is capped by its right border.
            return new Dictionary<AppliedTaskRegistrationPropertyName, IPropertyValidator>
                   {
                       {
                           AppliedTaskRegistrationPropertyName.RestrictionOfDistributiveRequestsAmount, 
                           new IntegerPropertyValidator(DefaultAmountOfDistributives, 
                           AmountOfDistributivesLeftBorder, amountOfDistributivesRightBorder)
                       }, 
                       {
                           AppliedTaskRegistrationPropertyName.RestrictionOfСertificateRequestsAmount, 
                           new IntegerPropertyValidator(DefaultAmountOfCertificates, 
                           AmountOfCertificatesLeftBorder, amountOfCertificatesRightBorder)
                       }
                   };
        }

        /// <summary>
        ///     Gets the amount of distributives right border
        /// </summary>
        /// <param name="repository">The repository</param>
        /// <param name="node">The network node</param>
        private int GetAmountOfDistributivesRightBorder(IEntityRepository repository, NetworkNode node)
        {
            // The licensed network number, together with the node, scopes the amount the
            // repository reports.
            var networkNumber = this.LicenseContainer.LicenseInfo.NetworkInformation.NetworkNumber;
            var amountOfSettedDistributivesProperties =
                repository.GetAmountOfAdditionalProperties(
                    AppliedTaskRegistrationPropertyName.RestrictionOfDistributiveRequestsAmount, networkNumber, node);

            // LicenseValue subtraction gives the remaining room: if the maximum were 500 and the
            // repository reported 120, the right border would be 380.
            var amountOfDistributivesDelta = (LicenseValue)NetworkObjectDto.MaxQuantityOfNetworkObjects
                                             - LicenseValue.FromInt(amountOfSettedDistributivesProperties);
            return amountOfDistributivesDelta.IntValue;
        }

        /// <summary>
        ///     Gets the amount of certificates right border
        /// </summary>
        /// <param name="repository">The repository</param>
        /// <param name="node">The network node</param>
        private int GetAmountOfCertificatesRightBorder(IEntityRepository repository, NetworkNode node)
        {
            var networkNumber = this.LicenseContainer.LicenseInfo.NetworkInformation.NetworkNumber;
            var amountOfSettedCertificatesProperties =
                repository.GetAmountOfAdditionalProperties(
                    AppliedTaskRegistrationPropertyName.RestrictionOfСertificateRequestsAmount, networkNumber, node);

            // Same calculation as for distributives, but the maximum comes from the license's user
            // certificate limit instead of a fixed constant.
            var amountOfCertificatesDelta = (LicenseValue)this.LicenseContainer.LicenseInfo.GetMaximumCountOfUserCertificates()
                                            - LicenseValue.FromInt(amountOfSettedCertificatesProperties);
            return amountOfCertificatesDelta.IntValue;
        }

        #endregion
    }
}
