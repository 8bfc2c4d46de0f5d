/*
 * Rule for the communication task, with two properties, OpenToCommunicateEther and
 * OpenToCommunicateNetwork. Each accepts "true" or "false" and defaults to "true".
 */
namespace Lantevan.WinNcc.Edm.AppliedTaskValidationRules
{
    #region

    using System.Collections.Generic;

    using Contracts;
    using Contracts.Enumerations;
    using Contracts.Metadata;

    #endregion

    [AppliedTaskArray(AppliedTaskNumber.Communication)]
    public class CommunicationAppliedTaskValidationRule : BaseAppliedTaskValidationRule
    {
        #region Static Fields

        /// <summary>
        ///     Default public value
        /// </summary>
        private static readonly string defaultValue = "true";

        #endregion

        #region Constructors and Destructors

        public CommunicationAppliedTaskValidationRule(ILicenseContainer licenseContainer)
            : base(licenseContainer)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Two, matching the two validator entries. The base class throws after filling defaults if
        /// the registration holds a different number of scalar properties.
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
            // Returns "true" for any property name, including names this rule has no validator
            // for. The other rules shown throw ArgumentException in that case instead.
            return defaultValue;
        }

        #endregion

        #region Methods

        protected override IDictionary<AppliedTaskRegistrationPropertyName, IPropertyValidator> GetValidators(
            IEntityRepository repository, AppliedTaskRegistration registration)
        {
            // Both entries are given only "true" and "false" as allowed strings and share the same
            // default, so an unset property is filled with "true".
            return new Dictionary<AppliedTaskRegistrationPropertyName, IPropertyValidator>
                   {
                       {
                           AppliedTaskRegistrationPropertyName.OpenToCommunicateEther,
                           new StringPropertyValidator(defaultValue, new[] { "true", "false" })
                       }, 
                       {
                           AppliedTaskRegistrationPropertyName.OpenToCommunicateNetwork,
                           new StringPropertyValidator(defaultValue, new[] { "true", "false" })
                       }
                   };
        }

        #endregion
    }
}
