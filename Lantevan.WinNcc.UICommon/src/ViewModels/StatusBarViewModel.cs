/*
 * Feeds the status bar with the running assembly's version and the count of nodes in this network
 * whose SummaryKeyInfoState is NotFormed. The count is cached in changedNodesCount, where -1 means
 * it is not loaded. Events about nodes, node links or networks reset the cache to -1 and notify
 * the binding, which re-reads the getter and so queries the service again.
 */
#region

using System;
using System.Linq;
using System.Reflection;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;

#endregion

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class StatusBarViewModel : DtoObjectViewModel
    {
        /// <summary>
        /// -1 is the "stale" marker. Any other value is returned without querying.
        /// </summary>
        private int changedNodesCount = -1;

        public StatusBarViewModel(DtoContext contextBase)
            : base(contextBase)
        {
        }

        public string AssemblyVersion
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); } 
        }

        public int ChangedNodesCount
        {
            get
            {
                // If the query throws, the error is logged and the field stays -1. The getter then
                // returns -1, and the next read tries the query again.
                if (changedNodesCount == -1) try
                {
                    var query = new QueryObject {TargetType = DomainModel.NetworkNode};

                    query.Filters["Network.Id"] = DtoProxy.Id;
                    query.Filters["SummaryKeyInfoState"] = SummaryKeyInfoState.NotFormed;
                    changedNodesCount = ViewModel.service.GetObjectsCountByQuery(query);
                }
                catch (Exception e)
                {
                    WinNccLogger.WriteError(e, "Presentation");
                }

                return changedNodesCount;
            }
        }

        protected override void OnEventsOccured(object sender, VipNetEventArgs args)
        {
            if (args.EventsData.OfType<ObjectEventData>()
                .Where(
                    arg =>
                        new[]
                        {DomainModel.NetworkNode, DomainModel.NetworkNodesLink, DomainModel.Network}.Contains(arg.EntityType))
                .Count() > 0)
            {
                changedNodesCount = -1;
                // Raising the notification after the reset makes the view call the getter, which
                // triggers the new query.
                Notify(() => ChangedNodesCount);
            }
        }
    }
}
