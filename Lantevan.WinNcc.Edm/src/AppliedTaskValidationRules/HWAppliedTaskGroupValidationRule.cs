/*
 * Rule for the HW task group, with one ReserveChannel property limited to "P" or "H" and
 * defaulting to "P".
 */
namespace Lantevan.WinNcc.Edm.AppliedTaskValidationRules
{
    #region

    using System;
    using System.Collections.Generic;

    using Contracts;
    using Contracts.Enumerations;
    using Contracts.Metadata;

    #endregion

    [AppliedTaskArray(AppliedTaskGroup.HW)]
    public class HwAppliedTaskGroupValidationRule : BaseAppliedTaskValidationRule
    {
        #region Static Fields

        /// <summary>
        /// These are the strings handed to the StringPropertyValidator as the allowed values for
        /// ReserveChannel.
        /// </summary>
        private readonly string[] allowedValues = { "P", "H" };

        private readonly string defaultValue = "P";

        #endregion

        #region Constructors and Destructors

        public HwAppliedTaskGroupValidationRule(ILicenseContainer licenseContainer)
            : base(licenseContainer)
        {
        }

        #endregion

        #region Public Methods and Operators

        public override string GetDefaultValueForProperty(
            AppliedTaskRegistrationPropertyName propertyName)
        {
            // ReserveChannel is the only property this rule defines, so any other name falls
            // through to the ArgumentException below.
            if (propertyName == AppliedTaskRegistrationPropertyName.ReserveChannel)
            {
                return this.defaultValue;
            }

            throw new ArgumentException(string.Format(Properties.Resources.PropertyWithNameNotFound, propertyName));
        }

        #endregion

        #region Methods

        protected override IDictionary<AppliedTaskRegistrationPropertyName, IPropertyValidator> GetValidators(
            IEntityRepository repository, AppliedTaskRegistration registration)
        {
            // One entry, matching the inherited expectation of one scalar property per
            // registration.
            return new Dictionary<AppliedTaskRegistrationPropertyName, IPropertyValidator>
                   {
                       {
                           AppliedTaskRegistrationPropertyName.ReserveChannel,
                           new StringPropertyValidator(this.defaultValue, this.allowedValues)
                       }
                   };
        }

        #endregion
    }
}
