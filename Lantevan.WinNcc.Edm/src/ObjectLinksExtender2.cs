using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// The helper class for describe and work with IObjectsLink2 interface. 
    /// </summary>
    public static class ObjectLinksExtender2
    {
        /// <summary>
        /// The method for add the link to Export table if it doesn't have coordinator between two networks.
        /// </summary>
        /// <param name="link">Entity link.</param>
        /// <param name="repository">Entity repository.</param>
        /// <returns>Void.</returns>
        public static void AddForeignLinkToExport(this IObjectsLink2 link, IEntityRepository repository)
        {
            var firstObject = link.FirstObject;
            var secondObject = link.SecondObject;
            // A link is skipped when either end has no network.
            if ((firstObject.Network == null) || (secondObject.Network == null))
            {
                return;
            }

            // A link inside one network, or between two foreign networks, needs no export.
            if (firstObject.Network.Id == secondObject.Network.Id || (!firstObject.Network.IsOwnNetwork && !secondObject.Network.IsOwnNetwork))
            {
                return;
            }

            // One end is own here. When firstObject's network is not own, secondObject is the own side.
            var ownNetworkObject = firstObject.Network.IsOwnNetwork ? firstObject : secondObject;
            var foreignNetwork = firstObject.Network.IsOwnNetwork ? secondObject.Network : firstObject.Network;

            // Users are exported with the node unless ShouldAddUsersOnNode rules them out.
            foreignNetwork.AddToExport(repository, ownNetworkObject, ShouldAddUsersOnNode(ownNetworkObject));
        }

        /// <summary>
        /// The method for change the export status of the defrinite link.
        /// </summary>
        /// <param name="link">Entity link.</param>
        /// <returns>Void.</returns>
        public static void ChangeExportStatus(this IObjectsLink2 link)
        {
            var firstObject = link.FirstObject;
            var secondObject = link.SecondObject;
            // Only a link between an own and a foreign network marks anything, and it is always
            // the foreign network that is marked. Links with both ends own, or both foreign,
            // change nothing.
            if ((firstObject.Network != null) && (secondObject.Network != null))
            {
                if (!firstObject.Network.IsOwnNetwork && secondObject.Network.IsOwnNetwork)
                {
                    firstObject.Network.ChangeExportStatusToRequireCreating();
                }

                if (firstObject.Network.IsOwnNetwork && !secondObject.Network.IsOwnNetwork)
                {
                    secondObject.Network.ChangeExportStatusToRequireCreating();
                }
            }
        }

        /// <summary>
        /// The method for set the new KeyInfoUpdateStatus value when the new link was added or has been deleted.
        /// </summary>
        /// <param name="link">Entity link.</param>
        /// <returns>Void.</returns>
        public static void ChangeKeyInfoStatusForAddedOrDeletedLink(this IObjectsLink2 link)
        {
            // The as-casts give null for ends that are not LinkableNetworkObject. Two null ends
            // compare equal and return early.
            var object1 = link.FirstObject as LinkableNetworkObject;
            var object2 = link.SecondObject as LinkableNetworkObject;

            if (object1 == object2)
            {
                return;
            }

            // Only established links affect key information.
            if (link.LinkStatus == LinkStatus.Enabled)
            {
                UpdateKeySetStatus(object1, object2);
            }
        }

        /// <summary>
        /// The method for set the new KeyInfoUpdateStatus value when the new link was added or has been deleted. Check node links before update status.
        /// </summary>
        /// <param name="link">Entity link.</param>
        /// <param name="repository">Entity repository.</param>
        /// <returns>Void.</returns>
        public static void ChangeKeyInfoStatusForAddedOrDeletedLinkWithCheckNodeLinks(this IObjectsLink2 link, IEntityRepository repository)
        {
            var object1 = link.FirstObject as LinkableNetworkObject;
            var object2 = link.SecondObject as LinkableNetworkObject;

            if (object1 == object2)
            {
                return;
            }

            // The ids are loaded once into a list because Contains is called for each collective.
            var linkedNetworkNodes = repository.GetLinkedNetworkNodesByLinkableNetworkObjects(object1, object2).ToList();

            if (link.LinkStatus == LinkStatus.Enabled)
            {
                UpdateKeySetStatus(object1, object2, linkedNetworkNodes);
            }
        }

        /// <summary>
        /// The method for set the new KeyInfoUpdateStatus value when link was updated.
        /// </summary>
        /// <param name="link">Entity link.</param>
        /// <param name="newLinkStatus">The new status of link.</param>
        /// <returns>Void.</returns>
        public static void ChangeKeyInfoStatusForModifiedLink(this IObjectsLink2 link, LinkStatus newLinkStatus)
        {
            var object1 = link.FirstObject as LinkableNetworkObject;
            var object2 = link.SecondObject as LinkableNetworkObject;

            // A link with no ChangeStamp is treated as new and left to the added/deleted path.
            if (object1 == object2 || link.IsAdded())
            {
                return;
            }

            // A move into or out of Established both need a key refresh, and so does Established
            // to Established.
            if (link.LinkStatus == LinkStatus.Enabled || newLinkStatus == LinkStatus.Enabled)
            {
                UpdateKeySetStatus(object1, object2);
            }
        }

        /// <summary>
        /// The method for check if the link is new and already has been added to database.
        /// </summary>
        /// <param name="link">Entity link.</param>
        /// <returns>Value that indicates new link was (true) or not was (false) added to database.</returns>
        private static bool IsAdded(this IObjectsLink2 link)
        {
            // Returns true when ChangeStamp is null, whatever the summary says.
            return link.ChangeStamp == null;
        }

        /// <summary>
        /// The method for check that the users for network node should be added when link was established. For Workstation
        /// with the local social EDS applied task and for gateway Coordinator - should not be added.
        /// </summary>
        /// <param name="networkObject">Network node.</param>
        /// <returns>Value that indicates that users need to be added (true) or not (false).</returns>
        private static bool ShouldAddUsersOnNode(NetworkObject networkObject)
        {
            // Workstations running LocalSocialEDS and gateway coordinators get no users. Every
            // other node type, including non-gateway coordinators, returns true.
            if (networkObject is Workstation)
            {
                if (((Workstation)networkObject).AppliedTasks.Any(task => task.Code == AppliedTaskNumber.LocalSocialEDS))
                {
                    return false;
                }
            }

            if (networkObject is Coordinator && ((Coordinator)networkObject).IsGateway)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only ends that are not being added in this change and belong to the own network are
        /// touched. Only their collectives that have a network node are updated.
        /// </summary>
        private static void UpdateKeySetStatus(LinkableNetworkObject object1, LinkableNetworkObject object2)
        {
            if (object1.EntityStateEntry.EventType != DomainEventType.Added && object1.Network != null && object1.Network.IsOwnNetwork)
            {
                foreach (var collective in object1.Collectives.Where(x => x.NetworkNode != null))
                {
                    collective.NetworkNode.SetKeySetStatus(KeyInformationStatus.ComponentsForUnAvailableNetworkNodeChanged, true);
                }
            }

            if (object2.EntityStateEntry.EventType != DomainEventType.Added && object2.Network != null && object2.Network.IsOwnNetwork)
            {
                foreach (var collective in object2.Collectives.Where(x => x.NetworkNode != null))
                {
                    collective.NetworkNode.SetKeySetStatus(KeyInformationStatus.ComponentsForUnAvailableNetworkNodeChanged, true);
                }
            }
        }

        /// <summary>
        /// This is the same filter, further limited to node ids in networkNodesToUpdate; an empty
        /// list updates nothing.
        /// </summary>
        private static void UpdateKeySetStatus(LinkableNetworkObject object1, LinkableNetworkObject object2, IEnumerable<int> networkNodesToUpdate)
        {
            if (object1.EntityStateEntry.EventType != DomainEventType.Added && object1.Network != null && object1.Network.IsOwnNetwork)
            {
                foreach (var collective in object1.Collectives.Where(x => x.NetworkNode != null && networkNodesToUpdate.Contains(x.NetworkNode.Id)))
                {
                    collective.NetworkNode.SetKeySetStatus(KeyInformationStatus.ComponentsForUnAvailableNetworkNodeChanged, true);
                }
            }

            if (object2.EntityStateEntry.EventType != DomainEventType.Added && object2.Network != null && object2.Network.IsOwnNetwork)
            {
                foreach (var collective in object2.Collectives.Where(x => x.NetworkNode != null && networkNodesToUpdate.Contains(x.NetworkNode.Id)))
                {
                    collective.NetworkNode.SetKeySetStatus(KeyInformationStatus.ComponentsForUnAvailableNetworkNodeChanged, true);
                }
            }
        }
    }
}
