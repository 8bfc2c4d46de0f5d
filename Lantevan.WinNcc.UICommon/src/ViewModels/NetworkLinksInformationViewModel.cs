/*
 * Shows how many users, coordinators, divisions and workstations a trusted network exposes for
 * export, next to its totals. FillStatistic fetches one list of counts from the inherited service,
 * and every count property reads a fixed position in that list. When an association event touches
 * the trusted network or the own network, the list is fetched again and the four export counts are
 * announced.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.EventHandling.Common;
namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class NetworkLinksInformationViewModel : ViewModel
    {
        /// <summary>
        /// Each of these constants is a position in the list from
        /// GetExportedObjectsCountForNetwork. The exported counts sit at 0–3 and the totals at 4–7.
        /// </summary>
        private const int CoordinatorsForExport = 1;

        private const int DivisionsForExport = 2;

        private const int TotalTrustedCoordinators = 5;

        private const int TotalTrustedDivisions = 6;

        private const int TotalTrustedUsers = 4;

        private const int TotalTrustedWorkstations = 7;

        private const int UsersForExport = 0;

        private const int WorkstationsForExport = 3;

        private readonly int ownNetworkId;

        private readonly int trustedNetworkId;

        /// <summary>
        /// Each FillStatistic call replaces this list instead of updating it. A getter throws
        /// ArgumentOutOfRangeException if the service returns fewer entries than the position it
        /// reads.
        /// </summary>
        private IList<int> statistic = new List<int>(8);

        public NetworkLinksInformationViewModel(int trustedNetworkId)
        {
            this.trustedNetworkId = trustedNetworkId;

            // The own network id is read once, and later events are matched against this stored
            // value.
            ownNetworkId = service.GetOwnNetwork().Id;

            FillStatistic();
        }

        public int CoordinatorsCount
        {
            get { return statistic[CoordinatorsForExport]; }
        }

        public int DivisionsCount
        {
            get { return statistic[DivisionsForExport]; }
        }

        public int TotalCoordinatorsCount
        {
            get { return statistic[TotalTrustedCoordinators]; }
        }

        public int TotalDivisionsCount
        {
            get { return statistic[TotalTrustedDivisions]; }
        }

        public int TotalUsersCount
        {
            get { return statistic[TotalTrustedUsers]; }
        }

        public int TotalWorkstationsCount
        {
            get { return statistic[TotalTrustedWorkstations]; }
        }

        public int UsersCount
        {
            get { return statistic[UsersForExport]; }
        }

        public int WorkstationsCount
        {
            get { return statistic[WorkstationsForExport]; }
        }

        protected override void OnEventsOccured(object sender, VipNetEventArgs args)
        {
            // Only the first composite association event that names either network is examined,
            // and any others in the same batch are ignored.
            var eventData =
                args.EventsData.OfType<CompositeAssociationEventData>()
                    .Where(
                        tmp =>
                            tmp.ObjectIdentifiers.Contains(trustedNetworkId) || tmp.ObjectIdentifiers.Contains(ownNetworkId))
                    .FirstOrDefault();

            if (eventData == null)
            {
                return;
            }

            switch (eventData.AssociationType)
            {
                case Contracts.AssociationType.NetworkWithExportedObject:
                case Contracts.AssociationType.NetworkNetwork:
                    FillStatistic();

                    Notify(() => DivisionsCount);
                    Notify(() => UsersCount);
                    Notify(() => CoordinatorsCount);
                    Notify(() => WorkstationsCount);
                    break;
            }
        }

        private void FillStatistic()
        {
            statistic = new List<int>(service.GetExportedObjectsCountForNetwork(trustedNetworkId));
        }
    }
}
