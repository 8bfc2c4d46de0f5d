/*
 * Integer validator used by the count-limited rules. It fills a missing property with a default
 * capped at the upper border, and it checks a value by parsing it and comparing it with an
 * inclusive range. Error messages name the property by the description on its
 * ValidationPropertyDescriptionAttribute when the enum member has one, and name the role as
 * AppliedTaskHelper returns it for the task code.
 */
namespace Lantevan.WinNcc.Edm.AppliedTaskValidationRules
{
    #region

    using System;
    using System.Linq;
    using System.Reflection;

    using Contracts;
    using Contracts.Enumerations;
    using Contracts.Metadata;
    using Contracts.Validation;

    using Properties;

    #endregion

    /// <summary>
    ///     Validator for integer value
    /// </summary>
    internal class IntegerPropertyValidator : IPropertyValidator
    {
        #region Fields

        /// <summary>
        ///     The default value for property
        /// </summary>
        private readonly int defaultValue;

        /// <summary>
        ///     The left border of integer property
        /// </summary>
        private readonly int leftBorder;

        /// <summary>
        ///     The right border of integer property
        /// </summary>
        private readonly int rightBorder;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Both borders are inclusive. The rules shown pass int.MaxValue as rightBorder for
        /// registrations outside the own network.
        /// </summary>
        public IntegerPropertyValidator(int defaultValue, int leftBorder, int rightBorder)
        {
            this.defaultValue = defaultValue;
            this.rightBorder = rightBorder;
            this.leftBorder = leftBorder;
        }

        #endregion

        #region Public Methods and Operators

        /// <inheritdoc />
        public void SetDefaultValueIfNeeds(
            AppliedTaskRegistrationPropertyName propertyName, AppliedTaskRegistration registration, IEntityRepository repository)
        {
            // Only a missing property is filled; an existing value is left untouched, even if it
            // is out of range.
            if (registration[propertyName] == null)
            {
                // The default is capped by the right border: a default of 100 with a right border
                // of 40 stores "40". The left border is not applied here.
                var normalizedDefaultValue = Math.Min(this.defaultValue, this.rightBorder);
                registration.SetProperty(
                    propertyName, new StringMetadata { Value = normalizedDefaultValue.ToString() }, repository);
            }
        }

        /// <inheritdoc />
        public void ValidateProperty(
            AppliedTaskNumber taskCode, 
            AppliedTaskRegistrationPropertyName propertyName, 
            string propertyValue, 
            ValidationResults results)
        {
            var integerValue = 0;

            // Reflection looks up the enum member by name. An undefined numeric value prints as a
            // number, finds no member and throws below.
            var member = typeof(AppliedTaskRegistrationPropertyName).GetMember(propertyName.ToString()).FirstOrDefault();

            if (member == null)
            {
                throw new ArgumentException(string.Format("Unknown AppliedTaskRegistrationPropertyName: {0}", propertyName));
            }

            var attr =
                member.GetCustomAttributes(typeof(ValidationPropertyDescriptionAttribute), false)
                    .OfType<ValidationPropertyDescriptionAttribute>()
                    .FirstOrDefault();

            var propertyRuName = attr == null ? propertyName.ToString() : attr.Description;

            var roleName = AppliedTaskHelper.GetNameByCode(taskCode);

            // A value that fails to parse, including null or empty, is reported as not a number.
            if (int.TryParse(propertyValue, out integerValue))
            {
                // Zero skips the range check, so "0" passes even when the left border is above
                // zero or the right border is below it.
                if (integerValue != 0)
                {
                    // The range is inclusive: with borders -1 and 380, the values -1 and 380 pass,
                    // while -2 and 381 fail.
                    if (integerValue < this.leftBorder || integerValue > this.rightBorder)
                    {
                        results.AddError(
                            string.Format(Resources.ParameterValueForRoleIsNotInRange, propertyRuName, roleName),
                            ExceptionType.BusinessRuleError);
                    }
                }
            }
            else
            {
                results.AddError(
                    string.Format(Resources.ParameterValueForRoleIsNotANumber, propertyRuName, roleName),
                    ExceptionType.BusinessRuleError);
            }
        }

        #endregion
    }
}
