/*
 * A base for factories that create network nodes. It adds helpers for the license node count
 * check, for setting a node's inner network identifier and on state, and for the post-creation
 * wiring in PostCreateOperation. It also holds a CollectiveFactory and disposes it along with the
 * base repository.
 */
using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.License.Sections;
using Unity;

namespace Lantevan.WinNcc.Edm
{
    public abstract class NetworkNodeFactory : LinkableObjectFactory
    {
        private readonly CollectiveFactory collectiveFactory;
        private readonly InnerNetworkIdentifierProvider innerIdProvider;
        [InjectionConstructor]
        protected NetworkNodeFactory(
            CollectiveFactory collectiveFactory,
            IEntityRepository repository,
            ILicenseContainer licenseContainer,
            InnerNetworkIdentifierProvider innerIdProvider)
            : base(repository, licenseContainer)
        {
            this.collectiveFactory = collectiveFactory;
            this.innerIdProvider = innerIdProvider;
        }

        /// <summary>
        /// Returns true while the network has fewer nodes than
        /// NetworkObjectDto.MaxQuantityOfNetworkObjects. A count equal to the maximum already
        /// returns false, so the check has to run before a node is added.
        /// </summary>
        public bool CheckLicenseConstraint(int networkId)
        {
            int quantityOfObjects = Repository.GetAmountOfNetworkNodesByNetwork(networkId);
            bool quantityRestriction = quantityOfObjects < NetworkObjectDto.MaxQuantityOfNetworkObjects;
            return quantityRestriction;
        }

        /// <summary>
        /// Реализует интерфейс <see cref="IDisposable"/>.
        /// </summary>
        public override void Dispose()
        {
            // The collective factory is disposed whatever IsOwnRepository says, after the base has
            // dealt with the repository.
            base.Dispose();
            collectiveFactory.Dispose();
        }

        /// <summary>
        /// выполняет операции, необходимые после создания сетевого узла.
        /// </summary>
        protected virtual void PostCreateOperation(NetworkNode networkNode, Network network, bool linkWithNcc)
        {
            // The node gets a collective with itself on both sides before any link is made.
            collectiveFactory.Create(networkNode, networkNode, true);

            networkNode.CreateLinkWithNetworkNode(networkNode, Repository);

            // Only a node in the network whose number matches the license's network number joins
            // that network's default group.
            if (network.Number == LicenseInfo.NetworkInformation.NetworkNumber)
            {
                NetworkGroup group = Repository.GetDefaultNetworkGroup(network.Id);
                networkNode.AddNetworkGroup(group);
            }

            // The NCC link needs both the flag and an own network. The NCC node is the one with
            // the Ncc task registered in this network, and the link is skipped if GetById returns
            // null.
            if (linkWithNcc && network.IsOwnNetwork)
            {
                int nccNodeId;
                bool isNccNodeExists = Repository.IsTaskRegisteredInNetwork(
                    AppliedTaskNumber.Ncc,
                    network.Id,
                    out nccNodeId);

                if (isNccNodeExists)
                {
                    NetworkNode nccNode = Repository.GetById<NetworkNode>(nccNodeId);

                    if (nccNode != null)
                    {
                        networkNode.CreateLinkWithNetworkNode(
                            nccNode,
                            Repository,
                            TechnicalLinkReasons.NccToNode);
                    }
                }
            }
        }

        protected override void SetPropertiesForLinkableNetworkObject(LinkableNetworkObject linkableNetworkObject, Network network)
        {
            linkableNetworkObject.SetCollectiveTypeIdentifier(0);
        }

        protected void SetPropertiesForNetworkNode(bool isOn, NetworkNode networkNode, Network network)
        {
            // Draws the identifier from the provider for this network; the other overload takes
            // one chosen by the caller.
            int innerNetworkId = innerIdProvider.GetNextNetworkObjectIdentifier(network);
            networkNode.InnerNetworkIdentifier = innerNetworkId;
            networkNode.IsOn = isOn;
        }

        protected void SetPropertiesForNetworkNode(bool isOn, int innerNetworkIdentifier, NetworkNode networkNode)
        {
            networkNode.InnerNetworkIdentifier = innerNetworkIdentifier;
            networkNode.IsOn = isOn;
        }
    }
}
