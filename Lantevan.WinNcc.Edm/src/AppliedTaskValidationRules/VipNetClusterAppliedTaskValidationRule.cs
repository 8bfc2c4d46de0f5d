/*
 * Validates the single cluster-elements parameter of a VipNet Cluster registration. GetValidators
 * supplies one integer validator with a default and lower border of 0. Its upper border is the
 * license's cluster count minus what the repository already reports for this parameter, but only
 * when the registration's node is in the own network; otherwise it is int.MaxValue.
 * GetDefaultValueForProperty accepts only the same parameter name.
 */
using System;
using System.Collections.Generic;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.License.Sections;
using Lantevan.WinNcc.Edm.Properties;

namespace Lantevan.WinNcc.Edm.AppliedTaskValidationRules
{
    /// <summary>
    /// Валидатор для задачи "Кластер VipNet".
    /// </summary>
    [AppliedTaskArray(new[] { AppliedTaskNumber.VipNetCluster })]
    public class VipNetClusterAppliedTaskValidationRule : BaseAppliedTaskValidationRule
    {
        #region Constants

        /// <summary>
        /// Левая допустимая граница количества элементов кластера.
        /// </summary>
        private const int AmountOfClusterElementsLeftBorder = 0;

        /// <summary>
        /// Значение по умолчанию для количества элементов кластера.
        /// </summary>
        private const int DefaultAmountOfClusterElements = 0;

        #endregion

        #region Constructors

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <exception cref="ArgumentNullException">В случае если <paramref name="licenseContainer"/> равен <value>null</value>.</exception>
        public VipNetClusterAppliedTaskValidationRule(ILicenseContainer licenseContainer) : base(licenseContainer)
        {
        }
        #endregion

        #region BaseAppliedTaskValidationRule

        /// <summary>
        /// Устанавливает значение по умолчанию для заданного свойства.
        /// </summary>
        /// <param name="propertyName">Имя свойства.</param>
        /// <returns>Значение по умолчанию для свойства.</returns>
        public override string GetDefaultValueForProperty(AppliedTaskRegistrationPropertyName propertyName)
        {
            // This is the only known parameter, and its default is the string "0".
            if (propertyName == AppliedTaskRegistrationPropertyName.EfficientClusterElementsCount)
            {
                return DefaultAmountOfClusterElements.ToString();
            }

            // Every other name raises ArgumentException with the name in the message.
            throw new ArgumentException(string.Format(Resources.PropertyWithNameNotFound, propertyName));
        }

        #endregion BaseAppliedTaskValidationRule

        #region BaseAppliedTaskValidationRule

        protected override IDictionary<AppliedTaskRegistrationPropertyName, IPropertyValidator> GetValidators(IEntityRepository repository, AppliedTaskRegistration registration)
        {
            // Network and NetworkNode must be set on the registration; a foreign network skips the
            // license lookup and leaves the value bounded only below, by 0.
            int maxClusterElementsAmount = registration.NetworkNode.Network.IsOwnNetwork
                ? GetAmountOfClusterElementsRightBorder(repository, registration)
                : int.MaxValue;

            // The single entry is keyed by the same name GetDefaultValueForProperty accepts.
            return new Dictionary<AppliedTaskRegistrationPropertyName, IPropertyValidator>
            {
                {
                    AppliedTaskRegistrationPropertyName.EfficientClusterElementsCount,
                    new IntegerPropertyValidator(DefaultAmountOfClusterElements, AmountOfClusterElementsLeftBorder, maxClusterElementsAmount)
                }
            };
        }

        #endregion

        #region Implementation

        // Remaining licensed cluster elements are the license limit minus the count the repository
        // gives for the licensed network number and this node.
        private int GetAmountOfClusterElementsRightBorder(IEntityRepository repository, AppliedTaskRegistration registration)
        {
            int networkNumber = LicenseContainer.LicenseInfo.NetworkInformation.NetworkNumber;
            int amountOfClusterElements = repository.GetAmountOfAdditionalProperties(
                AppliedTaskRegistrationPropertyName.EfficientClusterElementsCount, networkNumber, registration.NetworkNode);

            // With a licensed limit of 5 and 2 already counted, the upper border passed to the
            // validator is 3.
            return (LicenseContainer.LicenseInfo.AppTaskRegistrationAttributes.ClustersInVipNetClusterCount -
                LicenseValue.FromInt(amountOfClusterElements)).IntValue;
        }

        #endregion
    }
}
