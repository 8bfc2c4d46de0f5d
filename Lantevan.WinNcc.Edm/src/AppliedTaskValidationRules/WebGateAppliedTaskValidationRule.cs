/*
 * Validates the single web gateway addresses parameter of a WebGate registration. The upper border
 * of its integer validator depends on the network. For the own network it is the license's address
 * count minus what the repository already reports for this parameter in the licensed network; for
 * any other network it is int.MaxValue. Default and lower border are both 0, and
 * GetDefaultValueForProperty knows only this one parameter.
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
    /// Валидатор для задачи "Шлюз в Интернет"
    /// </summary>
    [AppliedTaskArray(new[] { AppliedTaskNumber.WebGate })]
    public class WebGateAppliedTaskValidationRule : BaseAppliedTaskValidationRule 
    {
        #region Constants

        /// <summary>
        /// Левая допустимая граница количества вебшлюзов.
        /// </summary>
        private const int AmountOfWebGateAddressesLeftBorder = 0;

        /// <summary>
        /// Значение по умолчанию для количества вебшлюзов.
        /// </summary>
        private const int DefaultAmountOfWebGateAddresses = 0;

        #endregion

        #region Constructors

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="licenseContainer">Контейнер лицензий.</param>
        /// <exception cref="ArgumentNullException">В случае если <paramref name="licenseContainer"/> равен <value>null</value>.</exception>
        public WebGateAppliedTaskValidationRule(ILicenseContainer licenseContainer) : base(licenseContainer)
        {
        }

        #endregion

        #region BaseAppliedTaskValidationRule

        /// <summary>
        /// Устанавливает значение по умолчанию для заданного свойства.
        /// </summary>
        /// <param name="propertyName">Имя свойства.</param>
        /// <returns>Значение по умолчанию для свойства.</returns>
        /// <exception cref="ArgumentException">Если propertyName имеет неправильное значение.</exception>
        public override string GetDefaultValueForProperty(AppliedTaskRegistrationPropertyName propertyName)
        {
            // The default for the only known parameter is the string "0".
            if (propertyName == AppliedTaskRegistrationPropertyName.WebGatewayAddressesNumber)
            {
                return DefaultAmountOfWebGateAddresses.ToString();
            }

            // Other names are not parameters of this task and throw ArgumentException.
            throw new ArgumentException(string.Format(Resources.PropertyWithNameNotFound, propertyName));
        }

        #endregion BaseAppliedTaskValidationRule

        #region BaseAppliedTaskValidationRule

        protected override IDictionary<AppliedTaskRegistrationPropertyName, IPropertyValidator> GetValidators(IEntityRepository repository, AppliedTaskRegistration registration)
        {
            // Reads NetworkNode.Network first, so both must be present; the repository is
            // consulted only for the own network.
            int maxVirtualAddressesAmount = registration.NetworkNode.Network.IsOwnNetwork
                ? GetAmountOfWebGateAddressesRightBorder(repository, registration)
                : int.MaxValue;

            // Keyed by the same parameter name GetDefaultValueForProperty accepts, so defaults and
            // validation cover the same single parameter.
            return new Dictionary<AppliedTaskRegistrationPropertyName, IPropertyValidator>
            {
                {
                    AppliedTaskRegistrationPropertyName.WebGatewayAddressesNumber,
                    new IntegerPropertyValidator(DefaultAmountOfWebGateAddresses, AmountOfWebGateAddressesLeftBorder, maxVirtualAddressesAmount)
                }
            };
        }

        #endregion

        #region Implementation

        // Takes the network number from the license and asks the repository for the amount already
        // recorded for this parameter, given this node.
        private int GetAmountOfWebGateAddressesRightBorder(IEntityRepository repository, AppliedTaskRegistration registration)
        {
            int networkNumber = LicenseContainer.LicenseInfo.NetworkInformation.NetworkNumber;
            int amountOfWebGateAddresses = repository.GetAmountOfAdditionalProperties(
                AppliedTaskRegistrationPropertyName.WebGatewayAddressesNumber, networkNumber, registration.NetworkNode);

            // Uses LicenseValue subtraction, then IntValue; a licensed 8 addresses with 3 already
            // counted leaves an upper border of 5.
            return (LicenseContainer.LicenseInfo.AppTaskRegistrationAttributes.AddressesInWebGateCount -
                LicenseValue.FromInt(amountOfWebGateAddresses)).IntValue;
        }

        #endregion

    }
}
