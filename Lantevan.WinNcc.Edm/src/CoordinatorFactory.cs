using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Exceptions;
using System;
using Lantevan.WinNcc.Edm.Properties;
using Unity;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Provides methods to create instances of both class <see cref="Coordinator"/> and its descendants.
    /// </summary>
    public class CoordinatorFactory : NetworkNodeFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CoordinatorFactory"/> class.
        /// </summary>
        /// <param name="collectiveFactory">The factory of collective entities.</param>
        /// <param name="repository">The entity repository.</param>
        /// <param name="licenseContainer">The license container.</param>
        /// <param name="innerIdProvider">The inner id provider.</param>
        [InjectionConstructor]
        public CoordinatorFactory(CollectiveFactory collectiveFactory, IEntityRepository repository, 
            ILicenseContainer licenseContainer, InnerNetworkIdentifierProvider innerIdProvider) 
            : base(collectiveFactory, repository, licenseContainer, innerIdProvider)
        { }

        /// <summary>
        /// Creates a new instance of the <see cref="Coordinator"/> class.
        /// </summary>
        /// <param name="name">The name of the new coordinator.</param>
        /// <param name="network">The network where the coordinator is placed.</param>
        /// <param name="isOn">The state of the coordinator.</param>
        /// <param name="description">The description of the coordinator.</param>
        /// <param name="innerIdProvider">The inner identifier provider for this <see cref="Coordinator"/>.</param>
        /// <param name="softwareUpdateType">The type of the software update.</param>
        /// <returns>The new instance of the class <see cref="Coordinator"/>.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="network"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="LicenseException">
        /// Licensing restrictions are enforced.
        /// </exception>
        public Coordinator Create(string name, Network network, bool isOn, string description,
            SoftwareUpdateType? softwareUpdateType = null, IInnerNetworkIdentifierProvider innerIdProvider = null)
        {
            // Checked before the license check, which reads network.Id.
            if (network == null)
            {
                throw new ArgumentNullException(Resources.NetworkIsNullExceptionMessage);
            }

            // The license is checked before anything is built or saved, so a refusal leaves the
            // repository untouched.
            var isOkByLicense = CheckLicenseConstraint(network.Id);
            if (!isOkByLicense)
            {
                throw new LicenseException(Resources.RegisteredCoordinatorsCountExceedLicense);
            }
            return CreateInternal(name, network, isOn, description, softwareUpdateType, innerIdProvider);
        }

        /// <summary>
        /// Creates a new instance of the <see cref="Coordinator"/> class with the initial values for optional parameters.
        /// </summary>
        /// <param name="name">The name of the new coordinator.</param>
        /// <param name="network">The network where the coordinator is placed.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="network"/> is <c>null</c>.
        /// </exception>
        /// <exception cref="LicenseException">
        /// Licensing restrictions are enforced.
        /// </exception>
        public Coordinator Create(string name, Network network)
        {
            // Defaults: switched on, no description, no software update type and no identifier
            // provider.
            return Create(name, network, true, null);
        }

        /// <summary>
        /// Creates a new instance of the <see cref="Coordinator"/> class without licensing restrictions checking.
        /// </summary>
        /// <param name="name">The name of the new coordinator.</param>
        /// <param name="network">The network where the coordinator is placed.</param>
        /// <param name="innerIdProvider">The inner identifier provider for this <see cref="Coordinator"/>.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="network"/> is <c>null</c>.
        /// </exception>
        public Coordinator CreateWithoutLicenseChecking(string name, Network network, IInnerNetworkIdentifierProvider innerIdProvider = null)
        {
            if (network == null)
            {
                throw new ArgumentNullException(Resources.NetworkIsNullExceptionMessage);
            }
            // Same as the public Create, but without the license check. The coordinator is always
            // on and has no description.
            return CreateInternal(name, network, true, null, null, innerIdProvider);
        }

        /// <summary>
        /// Takes the number inside the network and the inner identifier from the caller instead of
        /// drawing the next ones. It passes false to PostCreateOperation, while the public paths
        /// pass true.
        /// </summary>
        internal Coordinator Create(string name, Network network, bool isOn,
            int numberInsideNetwork, int innerNetworkIdentifier, SoftwareUpdateType? softwareUpdateType = null)
        {
            if (network == null)
            {
                throw new ArgumentNullException(Resources.NetworkIsNullExceptionMessage);
            }
            var coordinator = new Coordinator(softwareUpdateType);
            coordinator.SetNumberInsideNetwork(numberInsideNetwork);
            SetPropertiesForLinkableNetworkObject(coordinator, network);
            SetPropertiesForNetworkObject(coordinator, name, network, null);
            SetPropertiesForNetworkNode(isOn, innerNetworkIdentifier, coordinator);
            // Saved once before the post-create step and the firewall defaults, then saved again
            // at the end so that changes made by those two steps are persisted too.
            Repository.Save(coordinator);
            PostCreateOperation(coordinator, network, false);
            coordinator.SetDefaultFirewallSettings(Repository, true);
            Repository.Save();
            return coordinator;
        }

        private Coordinator CreateInternal(string name, Network network, bool isOn, string description,
            SoftwareUpdateType? softwareUpdateType, IInnerNetworkIdentifierProvider innerIdProvider)
        {
            var coordinator = new Coordinator(softwareUpdateType);
            // Numbers are counted per network. The next free number comes from the repository, not
            // from the caller.
            coordinator.SetNumberInsideNetwork(Repository.GetNextCoordinatorNumberInsideNetwork(network.Id));
            SetPropertiesForLinkableNetworkObject(coordinator, network);
            SetPropertiesForNetworkObject(coordinator, name, network, description);
            // This overload takes the network instead of an explicit inner identifier, unlike the
            // internal Create.
            SetPropertiesForNetworkNode(isOn, coordinator, network);
            Repository.Save(coordinator);
            PostCreateOperation(coordinator, network, true);
            coordinator.SetDefaultFirewallSettings(Repository, true);
            Repository.Save();
            return coordinator;
        }
    }
}
