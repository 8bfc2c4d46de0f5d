using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.Edm.Properties;
using Unity;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Provides methods to create instances of both class <see cref="Workstation"/> and its descendants.
    /// </summary>
    public class WorkstationFactory : NetworkNodeFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WorkstationFactory"/> class.
        /// </summary>
        /// <param name="collectiveFactory">The factory of collective entities.</param>
        /// <param name="repository">The entity repository.</param>
        /// <param name="licenseContainer">The license container.</param>
        /// <param name="innerIdProvider">The inner id provider.</param>
        [InjectionConstructor]
        public WorkstationFactory(CollectiveFactory collectiveFactory, IEntityRepository repository,
            ILicenseContainer licenseContainer, InnerNetworkIdentifierProvider innerIdProvider)
            : base(collectiveFactory, repository, licenseContainer, innerIdProvider)
        { }

        /// <summary>
        /// Creates a new instance of the <see cref="Workstation"/> class.
        /// </summary>
        /// <param name="name">The name of a new workstation.</param>
        /// <param name="coordinator">The coordinator of a new workstation.</param>
        /// <param name="isOn">The state of a new workstation.</param>
        /// <param name="description">The description of a new workstation.</param>
        /// <exception cref="LicenseException">
        /// Licensing restrictions are enforced.
        /// </exception>
        public Workstation Create(string name, Coordinator coordinator, bool isOn = true, string description = null)
        {
            // The coordinator and its Network must not be null, because they are dereferenced here
            // before any check.
            var network = coordinator.Network;
            var isOkByLicense = CheckLicenseConstraint(network.Id);
            if (!isOkByLicense)
            {
                throw new LicenseException(Resources.RegisteredWorkstationsCountExceedLicense);
            }
            // The license is checked before anything is built, so a refusal creates and saves
            // nothing.
            return CreateCore(name, coordinator, isOn, description);
        }

        /// <summary>
        /// Creates a new instance of the <see cref="Workstation"/> class without licensing restrictions checking.
        /// </summary>
        /// <param name="name">The name of a new workstation.</param>
        /// <param name="coordinator">The coordinator of a new workstation.</param>
        /// <param name="network">The network where the workstation is created. If this parameter is a <c>null</c>, 
        /// the network of the coordinator is used.
        /// </param>
        public Workstation CreateWithoutLicenseChecking(string name, Coordinator coordinator, Network network = null)
        {
            // Skips the license check. The workstation is always on, has no description and uses
            // the coordinator's network when network is null.
            return CreateCore(name, coordinator, true, null, network);
        }

        /// <summary>
        /// Takes the inner identifier and the number on the coordinator from the caller, and passes
        /// false to PostCreateOperation. Firewall defaults are set before the only save, unlike for
        /// coordinators.
        /// </summary>
        internal Workstation Create(string name, Coordinator coordinator, bool isOn,
            int innerNetworkIdentifier, int numberOnCoordinator)
        {
            var network = coordinator.Network;
            var workstation = new Workstation
            {
                NumberOnCoordinator = numberOnCoordinator
            };
            SetPropertiesForNetworkObject(workstation, name, network, null);
            workstation.SetCoordinator(coordinator, Repository);
            // An IP address server is assigned only in the own network.
            if (network.IsOwnNetwork)
            {
                workstation.SetIPAddressServer(coordinator, Repository);
            }
            workstation.SetDefaultFirewallSettings(Repository, true);
            SetPropertiesForLinkableNetworkObject(workstation, network);
            SetPropertiesForNetworkNode(isOn, innerNetworkIdentifier, workstation);
            Repository.Save(workstation);
            PostCreateOperation(workstation, network, false);
            return workstation;
        }

        /// <summary>
        /// Records only the coordinator's number, with no Coordinator object.
        /// </summary>
        internal Workstation Create(string name, Network network, int coordinatorNumber, bool isOn,
            int innerNetworkIdentifier, int numberOnCoordinator)
        {
            // The own network requires a real coordinator, so such a workstation must be created
            // through an overload that takes a Coordinator.
            if (network.IsOwnNetwork)
            {
                throw new BusinessRuleException(Resources.CoordinatorShouldBeSetOnOwnnetworkClientCreation);
            }
            var workstation = new Workstation
            {
                NumberOnCoordinator = numberOnCoordinator,
                CoordinatorNumber = coordinatorNumber
            };
            SetPropertiesForNetworkObject(workstation, name, network, null);
            workstation.SetDefaultFirewallSettings(Repository, true);

            SetPropertiesForLinkableNetworkObject(workstation, network);
            SetPropertiesForNetworkNode(isOn, innerNetworkIdentifier, workstation);
            Repository.Save(workstation);
            PostCreateOperation(workstation, network, false);
            return workstation;
        }

        private Workstation CreateCore(string name, Coordinator coordinator, bool isOn, string description, Network ownNetwork = null)
        {
            // An explicit network takes precedence over the coordinator's network.
            var network = ownNetwork ?? coordinator.Network;
            var workstation = new Workstation();
            SetPropertiesForNetworkObject(workstation, name, network, description);
            workstation.SetCoordinator(coordinator, Repository);
            if (network.IsOwnNetwork)
            {
                workstation.SetIPAddressServer(coordinator, Repository);
            }
            workstation.SetDefaultFirewallSettings(Repository, true);

            SetPropertiesForLinkableNetworkObject(workstation, network);
            SetPropertiesForNetworkNode(isOn, workstation, network);
            Repository.Save(workstation);
            // Passes true, as the public coordinator creation path does.
            PostCreateOperation(workstation, network, true);
            return workstation;
        }
    }
}
