/*
 * Rule shared by the DNS and WINS server tasks, which carry a single IpAddress property whose
 * default is an empty value.
 */
namespace Lantevan.WinNcc.Edm.AppliedTaskValidationRules
{
    #region

    using System.Collections.Generic;

    using Contracts;
    using Contracts.Enumerations;
    using Contracts.Metadata;

    #endregion

    [AppliedTaskArray(AppliedTaskNumber.ServerDNS, AppliedTaskNumber.ServerWINS)]
    public class DnsAndWinsAppliedTaskValidationRule : BaseAppliedTaskValidationRule
    {
        #region Constructors and Destructors

        public DnsAndWinsAppliedTaskValidationRule(ILicenseContainer licenseContainer)
            : base(licenseContainer)
        {
        }

        #endregion

        #region Public Methods and Operators

        /// <inheritdoc />
        public override string GetDefaultValueForProperty(AppliedTaskRegistrationPropertyName propertyName)
        {
            // Returns an empty string for every property name, which matches the empty default
            // that the validator itself falls back to.
            return string.Empty;
        }

        #endregion

        #region Methods

        protected override IDictionary<AppliedTaskRegistrationPropertyName, IPropertyValidator> GetValidators(
            IEntityRepository repository, AppliedTaskRegistration registration)
        {
            // Passing null makes the validator use an empty StringMetadata, so an unset IpAddress
            // is filled with an empty value, which its own validation accepts. The single entry
            // matches the inherited expectation of one scalar property.
            return new Dictionary<AppliedTaskRegistrationPropertyName, IPropertyValidator>
                   {
                       {
                           AppliedTaskRegistrationPropertyName.IpAddress,
                           new IpAddressForDnsOrWinsPropertyValidator(null)
                       }
                   };
        }

        #endregion
    }
}
