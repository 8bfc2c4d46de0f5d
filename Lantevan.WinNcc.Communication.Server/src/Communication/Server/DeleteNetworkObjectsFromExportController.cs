/*
 * Removes network objects from a network's export. For each object in the request, it loads the
 * network and the object through a new repository, calls Network.RemoveFromExport, and saves. It
 * then returns the events group list for the network.
 */
using System;
using System.Collections.Generic;
using System.Transactions;
using Lantevan.WinNcc.EntityTranslators;
using Lantevan.WinNcc.Workflow;
using Unity;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.EventData;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Communication.Server.Pipelines;
using Lantevan.WinNcc.EventHandling.Server;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate.Utils;
using Lantevan.WinNcc.Wrappers;
using Lantevan.WinNcc.ServiceLocation;

namespace Lantevan.WinNcc.Communication.Server
{
    public class DeleteNetworkObjectsFromExportController : ModificationController<DeleteNetworkObjectsFromExportRequest>
    {
        #region Реализация Controller
        /// <summary>
        /// Выполняет удаление объектов из экспорта.
        /// </summary>
        protected override IList<EventsGroupData> ExecuteCore(Guid sessionId, DeleteNetworkObjectsFromExportRequest request, IEventsCache eventsCache)
        {
            foreach (var dto in request.NetworkObjects)
            {
                // Each object gets its own repository and its own Save. Nothing is caught, so an
                // exception ends the loop after earlier iterations have already called Save.
                using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
                {
                    // The network is loaded again in every iteration because each repository is
                    // disposed when its block ends.
                    var network = repository.GetById<Network>(request.NetworkDto.Id);
                    var networkObject = repository.GetById<NetworkObject>(dto.Id);
                    network.RemoveFromExport(networkObject, repository);

                    repository.Save();
                }
            }
            // An empty object list changes nothing but still returns the events group list.
            return CreateEventsGroupList(request.NetworkDto, eventsCache);
        }
        #endregion
    }
}
