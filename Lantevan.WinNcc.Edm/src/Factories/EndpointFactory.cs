/*
 * Builds Endpoint entities, attaches them to a coordinator or a network, and persists them through
 * Repository. The public Create overloads reject a null coordinator and check the license before
 * calling CreateInternal, while CreateWithoutLicenseChecking skips only the license check. The
 * internal overloads take an explicit inner network identifier and numbering, and they pass false
 * to PostCreateOperation where CreateInternal passes true. Every path sets the shared object
 * properties, then the node properties, saves, and only then calls PostCreateOperation.
 */
namespace Lantevan.WinNcc.Edm.Factories
{
    using System;
    using Lantevan.WinNcc.Exceptions;

    public class EndpointFactory : NetworkNodeFactory
    {
        [Unity.InjectionConstructor]
        public EndpointFactory(CollectiveFactory collectiveFactory,
                               IEntityRepository repository,
                               ILicenseContainer licenseContainer,
                               InnerNetworkIdentifierProvider innerIdProvider)
            : base(collectiveFactory, repository, licenseContainer, innerIdProvider)
        {
        }

        public Endpoint Create(
            string name,
            Coordinator coordinator,
            bool isOn,
            string description,
            IInnerNetworkIdentifierProvider innerIdProvider = null)
        {
            if (coordinator == null)
            {
                throw new ArgumentNullException(Properties.Resources.CoordinatorCannotBeNullExceptionMessage);
            }
            var network = coordinator.Network;
            // The license is checked against the coordinator's network id, and a failure throws
            // before any Endpoint exists, so nothing is saved.
            var isLicenseOk = CheckLicenseConstraint(network.Id);
            if (!isLicenseOk)
            {
                throw new LicenseException(Properties.Resources.RegisteredEndpointCountExceedLicense);
            }
            return CreateInternal(name, coordinator, isOn, description, innerIdProvider);
        }

        public Endpoint Create(string name, Coordinator coordinator)
        {
            // Convenience overload: the endpoint is switched on, with no description and no
            // identifier provider.
            return Create(name, coordinator, true, null, null);
        }

        public Endpoint CreateWithoutLicenseChecking(string name,
                                                     Coordinator coordinator,
                                                     IInnerNetworkIdentifierProvider innerIdProvider = null)
        {
            if (coordinator == null)
            {
                throw new ArgumentNullException(Properties.Resources.CoordinatorCannotBeNullExceptionMessage);
            }
            // Unlike the public Create, isOn is fixed to true and the description is null.
            return CreateInternal(name, coordinator, true, null, innerIdProvider);
        }

        internal Endpoint Create(string name, Network network, int coordinatorNumber, bool isOn,
            int innerNetworkIdentifier, int numberOnCoordinator)
        {
            // This overload gets only a coordinator number, never calls SetCoordinator or
            // SetIpAddressServer, and throws for an own network.
            if (network.IsOwnNetwork)
            {
                throw new BusinessRuleException(Properties.Resources.CoordinatorShouldBeSetOnOwnnetworkClientCreation);
            }
            var client = new Endpoint
            {
                NumberOnCoordinator = numberOnCoordinator,
                CoordinatorNumber = coordinatorNumber
            };
            SetPropertiesForNetworkObject(client, name, network, null);
            // The second argument is true here, as in SetPropertiesWithoutNetworkNode.
            client.SetDefaultFirewallSettings(Repository, true);
            SetPropertiesForLinkableNetworkObject(client, network);
            SetPropertiesForNetworkNode(isOn, innerNetworkIdentifier, client);
            Repository.Save(client);
            PostCreateOperation(client, network, false);
            return client;
        }

        internal Endpoint Create(string name,
                                 Coordinator coordinator,
                                 bool isOn,
                                 int innerNetworkIdentifier,
                                 int numberOnCoordinator)
        {
            // There is no null check, so a null coordinator fails when Network is read.
            var network = coordinator.Network;
            var client = new Endpoint { NumberOnCoordinator = numberOnCoordinator };
            SetPropertiesWithoutNetworkNode(client, name, coordinator, null);
            SetPropertiesForNetworkNode(isOn, innerNetworkIdentifier, client);
            Repository.Save(client);
            PostCreateOperation(client, network, false);
            return client;
        }

        private Endpoint CreateInternal(
            string name,
            Coordinator coordinator,
            bool isOn,
            string description,
            IInnerNetworkIdentifierProvider innerIdProvider)
        {
            var network = coordinator.Network;
            var endpoint = new Endpoint();
            SetPropertiesWithoutNetworkNode(endpoint, name, coordinator, description);
            // Uses the SetPropertiesForNetworkNode overload that takes the network, not an
            // explicit inner identifier as the internal overloads do.
            SetPropertiesForNetworkNode(isOn, endpoint, network);
            Repository.Save(endpoint);
            PostCreateOperation(endpoint, network, true);
            return endpoint;
        }

        private void SetPropertiesWithoutNetworkNode(
            Endpoint endpoint,
            string name,
            Coordinator coordinator,
            string description)
        {
            var network = coordinator.Network;
            SetPropertiesForNetworkObject(endpoint, name, network, description);
            endpoint.SetCoordinator(coordinator, Repository);
            // An IP address server is assigned from the coordinator only when the network is the
            // own network.
            if (network.IsOwnNetwork)
            {
                endpoint.SetIpAddressServer(coordinator, Repository);
            }
            endpoint.SetDefaultFirewallSettings(Repository, true);
            SetPropertiesForLinkableNetworkObject(endpoint, network);
        }
    }
}
