/*
 * Returns the link (Collective) between a linkable network object and a network node, creating one
 * only when the repository has none for that pair. A user in the licensed network is first checked
 * against the licensed user limit. A new collective is attached to both ends, and its link
 * statuses are calculated against the repository. Unless the linked object is itself a network
 * node, key-information status is then flagged on the node and on its dependent nodes.
 */
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Exceptions;
using Unity;
using System;

namespace Lantevan.WinNcc.Edm
{
    public class CollectiveFactory : BaseFactory
    {
        private const string LinkableNetworkNodeParameterName = "LinkableNetworkNode";
        private const string NetworkNodeParameterName = "NetworkNode";

        [InjectionConstructor]
        public CollectiveFactory(IEntityRepository repository, ILicenseContainer licenseContainer)
            : base(repository, licenseContainer)
        {
        }
        public Collective Create(LinkableNetworkObject linkableNetworkObject, NetworkNode networkNode, bool isOn = true)
        {
            if (linkableNetworkObject == null)
            {
                throw new ArgumentNullException(LinkableNetworkNodeParameterName, Properties.Resources.LinkableNetworkObjectIsNullExceptionMessage);
            }
            if (networkNode == null)
            {
                throw new ArgumentNullException(NetworkNodeParameterName, Properties.Resources.NetworkNodeIsNullExceptionMessage);
            }

            // Only User objects are counted against the license. The check runs before the lookup,
            // so a breach throws even when a matching collective already exists.
            if (linkableNetworkObject is User)
            {
                CheckLicenseConstraints(linkableNetworkObject.Network, Repository);
            }

            // An existing pair is returned unchanged: isOn is ignored, and no statuses are
            // recalculated or flagged.
            Collective collective = Repository.GetCollectiveByNetworkNodeIdAndLinkableNetworkObjectId(networkNode.Id, linkableNetworkObject.Id);
            if(collective != null )
            {
                return collective;
            }
            
            var createdCollective = new Collective(linkableNetworkObject, networkNode, isOn);
            // The new collective is registered on both the node and the object before its statuses
            // are calculated.
            networkNode.AddRegisteredCollective(createdCollective);
            linkableNetworkObject.AddCollective(createdCollective);
            //Инициалиация объекта, не берем из кэша
            createdCollective.CalculateNetworkNodeLinkStatusesOnUserNodeRelation(Repository, false);
            UpdateKeyInfoState(createdCollective, Repository);
            return createdCollective;
        }

        /// <summary>
        /// Other networks are not limited. The comparison is inclusive: with a maximum of 100, a
        /// count of 99 lets the 100th user through, and a count of 100 throws LicenseException.
        /// </summary>
        private void CheckLicenseConstraints(Network network, IEntityRepository entityRepository)
        {
            if (network.Number == LicenseInfo.NetworkInformation.NetworkNumber)
            {
                int registeredUsersCount =
                    entityRepository.GetCountOfRegistredUsers(network.Id);
                if (registeredUsersCount >= NetworkObjectDto.MaxQuantityOfNetworkObjects)
                {
                    throw new LicenseException(String.Format(Properties.Resources.RegisteredUsersCountExceedMaxQuantity, NetworkObjectDto.MaxQuantityOfNetworkObjects));
                }
            }
        }

        private void UpdateKeyInfoState(Collective collective, IEntityRepository entityRepository)
        {
            NetworkNode networkNode = collective.NetworkNode;
            LinkableNetworkObject linkableNetworkObject = collective.LinkableNetworkObject;
            // A link from node to node changes no key-information status. For any other object,
            // the node and every node the repository returns for this pair get
            // ComponentsForUnAvailableNetworkNodeChanged set to true.
            if (!(collective.LinkableNetworkObject is NetworkNode))
            {
                networkNode.SetKeySetStatus(KeyInformationStatus.ComponentsForUnAvailableNetworkNodeChanged, true);
                var dependentNetworkNodes =
                    entityRepository.GetNetworkNodesForKeyInfoStateUpdateWhenCollectiveIsCreated(
                        networkNode.Id, linkableNetworkObject.Id);
                foreach (var dependentNetworkNode in dependentNetworkNodes)
                {
                    dependentNetworkNode.SetKeySetStatus(KeyInformationStatus.ComponentsForUnAvailableNetworkNodeChanged, true);
                }
            }
        }
    }
}
