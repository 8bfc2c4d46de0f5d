/*
 * Validates the two node-count parameters of a State Watcher registration, for any of the four
 * State Watcher task numbers the class attribute lists. GetValidators builds one integer validator
 * per parameter, each with a default and lower border of 0. The upper border comes from the
 * license only when the registration's node belongs to the own network; otherwise it is
 * int.MaxValue. Each upper border is the licensed limit minus what the repository already reports
 * for that parameter in the licensed network. GetDefaultValueForProperty answers only for the same
 * two parameter names.
 */
using System;
using System.Collections.Generic;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.License.Sections;
using Lantevan.WinNcc.Contracts.Metadata;
using Lantevan.WinNcc.Edm.Properties;

namespace Lantevan.WinNcc.Edm.AppliedTaskValidationRules
{
    /// <summary>
    /// Валидатор для позиций, подключаемых по задаче "Наблюдатель состояния".
    /// </summary>
    [AppliedTaskArray(new[] { AppliedTaskNumber.StateWatcher, AppliedTaskNumber.StateWatcherServer, AppliedTaskNumber.StateWatcherAgent, AppliedTaskNumber.StateWatcherConsole })]
    public class StateWatcherAppliedTaskValidationRule : BaseAppliedTaskValidationRule
    {
        #region Constants

        /// <summary>
        /// Левая допустимая граница количества подчиненных узлов.
        /// </summary>
        private const int AmountOfDerivedNodesLeftBorder = 0;

        /// <summary>
        /// Левая допустимая граница количества управляемых узлов.
        /// </summary>
        private const int AmountOfManagedNodesLeftBorder = 0;

        /// <summary>
        /// Значение по умолчанию для количества подчиненных узлов.
        /// </summary>
        private const int DefaultAmountOfDerivedNodes = 0;

        /// <summary>
        /// Значение по умолчанию для количества управляемых узлов.
        /// </summary>
        private const int DefaultAmountOfManagedNodes = 0;

        /// <summary>
        /// Количество параметров, требуемое для задач данного типа.
        /// </summary>
        private const int DefaultAmountOfProperties = 2;

        #endregion

        #region Constructors

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <exception cref="ArgumentNullException">В случае если <paramref name="licenseContainer"/> равен <value>null</value>.</exception>
        public StateWatcherAppliedTaskValidationRule(ILicenseContainer licenseContainer) : base(licenseContainer)
        {
        }

        #endregion

        #region BaseAppliedTaskValidationRule

        /// <summary>
        /// Количество параметров.
        /// </summary>
        public override int AmountOfProperties { get { return DefaultAmountOfProperties; } }

        /// <summary>
        /// Устанавливает значение по умолчанию для заданного свойства.
        /// </summary>
        /// <param name="propertyName">Имя свойства.</param>
        /// <returns>Значение по умолчанию для свойства.</returns>
        public override string GetDefaultValueForProperty(AppliedTaskRegistrationPropertyName propertyName)
        {
            // Only the two node-count parameters have defaults, and both come out as the string
            // "0".
            switch (propertyName)
            {
                case AppliedTaskRegistrationPropertyName.StateWatcherDerivedNodesNumber:
                {
                    int value = DefaultAmountOfDerivedNodes;
                    return value.ToString();
                }
                case AppliedTaskRegistrationPropertyName.StateWatcherManagedNodesNumber:
                    return DefaultAmountOfManagedNodes.ToString();
                default:
                    // Any other parameter name does not belong to this task and is rejected with
                    // ArgumentException; the message names the parameter.
                    throw new ArgumentException(string.Format(Resources.PropertyWithNameNotFound, propertyName));
            }
        }

        #endregion BaseAppliedTaskValidationRule

        #region BaseAppliedTaskValidationRule

        // Needs a registration whose NetworkNode and its Network are set, because both are
        // dereferenced before any validator is built.
        protected override IDictionary<AppliedTaskRegistrationPropertyName, IPropertyValidator> GetValidators(IEntityRepository repository, AppliedTaskRegistration registration)
        {
            bool isOwnNetwork = registration.NetworkNode.Network.IsOwnNetwork;
            // For a foreign network no license limit applies, so int.MaxValue leaves only the
            // lower border of 0 in effect, and the repository is not queried.
            int maxDerivedNodesAmount = isOwnNetwork ? GetAmountOfDerivedNodesRightBorder(repository, registration) : int.MaxValue;
            int maxManagedNodesAmount = isOwnNetwork ? GetAmountOfManagedNodesRightBorder(repository, registration) : int.MaxValue;
            // The keys match the two names GetDefaultValueForProperty accepts, and the count of
            // entries matches AmountOfProperties.
            return new Dictionary<AppliedTaskRegistrationPropertyName, IPropertyValidator>
            {
                {
                    AppliedTaskRegistrationPropertyName.StateWatcherDerivedNodesNumber,
                    new IntegerPropertyValidator(DefaultAmountOfDerivedNodes, AmountOfDerivedNodesLeftBorder, maxDerivedNodesAmount)
                },
                {
                    AppliedTaskRegistrationPropertyName.StateWatcherManagedNodesNumber,
                    new IntegerPropertyValidator(DefaultAmountOfManagedNodes, AmountOfManagedNodesLeftBorder, maxManagedNodesAmount)
                }
            };
        }

        #endregion

        #region Implementation

        // Derived-node headroom is the licensed child-server count minus the derived-node count
        // the repository reports for the licensed network number and this node.
        private int GetAmountOfDerivedNodesRightBorder(IEntityRepository repository, AppliedTaskRegistration registration)
        {
            // The network number is taken from the license, not from the registration, so counts
            // are gathered for the licensed network.
            int networkNumber = LicenseContainer.LicenseInfo.NetworkInformation.NetworkNumber;
            int amountOfDerivedNodesInClusters = repository.GetAmountOfAdditionalProperties(
                AppliedTaskRegistrationPropertyName.StateWatcherDerivedNodesNumber, networkNumber, registration.NetworkNode);

            // The subtraction runs on LicenseValue and is converted back with IntValue; for a
            // plain limit of 10 with 4 already counted, the upper border is 6.
            return (LicenseContainer.LicenseInfo.AppTaskRegistrationAttributes.ChildServersInStateWatcherCount -
                LicenseValue.FromInt(amountOfDerivedNodesInClusters)).IntValue;
        }

        // Managed-node headroom is computed the same way, from the license's State Watcher node
        // count and the managed-node parameter.
        private int GetAmountOfManagedNodesRightBorder(IEntityRepository repository, AppliedTaskRegistration registration)
        {
            int networkNumber = LicenseContainer.LicenseInfo.NetworkInformation.NetworkNumber;
            int amountOfManagedNodes = repository.GetAmountOfAdditionalProperties(
                AppliedTaskRegistrationPropertyName.StateWatcherManagedNodesNumber, networkNumber, registration.NetworkNode);

            return (LicenseContainer.LicenseInfo.AppTaskRegistrationAttributes.NodesInStateWatcherCount -
                LicenseValue.FromInt(amountOfManagedNodes)).IntValue;
        }

        #endregion Implementation
    }
}
