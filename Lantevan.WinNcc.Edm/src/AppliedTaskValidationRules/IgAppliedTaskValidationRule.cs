/*
 * Rule for the IG task numbers listed on the attribute. Each of these tasks carries two
 * properties: a firewall type and an open-internet-server sign. Firewall types are stored as the
 * names of IgFirewallType members produced by ToString, so both the default and the allowed values
 * are member names such as FirewallTypeA.
 */
namespace Lantevan.WinNcc.Edm.AppliedTaskValidationRules
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Contracts;
    using Contracts.Enumerations;
    using Contracts.Metadata;
    using Contracts.Validation;

    #endregion

    [AppliedTaskArray(
        AppliedTaskNumber.IG_UserRoutersWithAccessControl, 
        AppliedTaskNumber.IG_UserRouters, 
        AppliedTaskNumber.IG_UserPC, 
        AppliedTaskNumber.IG_OwnNetwork, 
        AppliedTaskNumber.IG_ForeignNetwork, 
        AppliedTaskNumber.IG_Server, 
        AppliedTaskNumber.IG_NOCC, 
        AppliedTaskNumber.IG_NetFlow)]
    public class IgAppliedTaskValidationRule : BaseAppliedTaskValidationRule
    {
        #region Static Fields

        /// <summary>
        /// Only types A and D are offered as allowed values; every other IgFirewallType member is
        /// left out of the string list built in GetValidators.
        /// </summary>
        private readonly IgFirewallType[] allowedFirewallTypeValues = new[]
                                                                      {
                                                                          IgFirewallType.FirewallTypeA, IgFirewallType.FirewallTypeD
                                                                      };

        private readonly IgFirewallType defaultFirewallTypeValue = IgFirewallType.FirewallTypeA;

        /// <summary>
        /// GetValidators passes this value as both the default and the sole allowed value for
        /// OpenInternetServerSign.
        /// </summary>
        private readonly string defaultOpenInternetSignValue = "P";

        #endregion

        #region Constructors and Destructors

        public IgAppliedTaskValidationRule(ILicenseContainer licenseContainer)
            : base(licenseContainer)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Two, one per validator entry. The base class throws if a filled registration holds any
        /// other count.
        /// </summary>
        public override int AmountOfProperties
        {
            get
            {
                return 2;
            }
        }

        #endregion

        #region Public Methods and Operators

        public override string GetDefaultValueForProperty(
            AppliedTaskRegistrationPropertyName propertyName)
        {
            if (propertyName == AppliedTaskRegistrationPropertyName.IgFirewallType)
            {
                // Returns the enum name directly, which is the same string as
                // defaultFirewallTypeValue.ToString() given to the validator.
                return IgFirewallType.FirewallTypeA.ToString();
            }

            if (propertyName == AppliedTaskRegistrationPropertyName.OpenInternetServerSign)
            {
                return this.defaultOpenInternetSignValue;
            }

            // Any name other than the two IG properties throws ArgumentException.
            throw new ArgumentException(string.Format(Properties.Resources.PropertyWithNameNotFound, propertyName));
        }

        #endregion

        #region Methods

        protected override IDictionary<AppliedTaskRegistrationPropertyName, IPropertyValidator> GetValidators(
            IEntityRepository repository, AppliedTaskRegistration registration)
        {
            // Select turns each allowed enum value into its name, so the validator receives the
            // strings "FirewallTypeA" and "FirewallTypeD".
            return new Dictionary<AppliedTaskRegistrationPropertyName, IPropertyValidator>
                   {
                       {
                           AppliedTaskRegistrationPropertyName.IgFirewallType,
                           new StringPropertyValidator(
                           this.defaultFirewallTypeValue.ToString(), 
                           this.allowedFirewallTypeValues.Select(x => x.ToString()).ToArray())
                       }, 
                       {
                           AppliedTaskRegistrationPropertyName.OpenInternetServerSign,
                           new StringPropertyValidator(
                           this.defaultOpenInternetSignValue, 
                           new[] { this.defaultOpenInternetSignValue })
                       }
                   };
        }

        #endregion
    }
}
