/*
 * Links each network object in the request to the request's network export, then reports events
 * for that network. Each object gets its own repository and its own save. If one object fails, the
 * objects before it stay saved and the exception leaves the method.
 */
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.EventData;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Communication.Server.Pipelines;
using Unity;

namespace Lantevan.WinNcc.Communication.Server
{
	public class AddNetworkObjectsToExportController : ModificationController<AddNetworkObjectsToExportRequest>
	{
		protected override IList<EventsGroupData> ExecuteCore(System.Guid sessionId, AddNetworkObjectsToExportRequest request, IEventsCache eventsCache)
		{
		    foreach (NetworkObjectDto dto in request.NetworkObjects)
		    {
                using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
			    {
			        var network = repository.GetById<Network>(request.NetworkDto.Id);
			        var component = repository.GetById<NetworkObject>(dto.Id);
			        network.AddToExport(repository, component, true);

				    repository.Save();
			    }
		    }

		    // The events are grouped under the network, not under the individual objects.
		    return CreateEventsGroupList(request.NetworkDto, eventsCache);
		}
	}
}
