/*
 * Removes the interserver channel between the request's coordinator and each coordinator in
 * ListOfCoordinators. Each removal uses its own repository and its own Save. There is no catch
 * block, so an exception ends the loop, and removals saved in earlier iterations stay saved. The
 * returned event groups are built for the request's coordinator.
 */
namespace Lantevan.WinNcc.Communication.Server
{
    using System.Collections.Generic;
    using Lantevan.WinNcc.Contracts.Requests;
    using Edm;
    using EventHandling.Common;
    using EventHandling.Common.EventData;
    using System;
    using Unity;
    using Pipelines;
    using ServiceLocation;
    using Resources = Lantevan.WinNcc.Communication.Server.Properties.Resources;

    /// <summary>Контроллер удаления канала межсерверного взаимодействия.</summary>
    public class RemoveInterserverChanelController : ModificationController<RemoveInterserverChannelRequest>
    {
        /// <summary>Execute operation</summary>
        /// <param name="sessionId">Session ID</param>
        /// <param name="request">Модель запроса на удаление канала межсерверного взаимодействия.</param>
        /// <param name="eventsCache">Кэш событий</param>
        /// <returns>Events data, raised during execution</returns>
        protected override IList<EventsGroupData> ExecuteCore(Guid sessionId, RemoveInterserverChannelRequest request, IEventsCache eventsCache)
        {
            foreach (var coordinatorModel in request.ListOfCoordinators)
            {
                using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
                {
                    // The parent coordinator is loaded again in every iteration because each
                    // repository is disposed at the end of its using block.
                    var parentCoordinator = repository.GetById<Coordinator>(request.Coordinator.Id);
                    var coordinatorEntity = repository.GetById<Coordinator>(coordinatorModel.Id);

                    parentCoordinator.RemoveInterserverChannel(coordinatorEntity, repository);
                    repository.Save();
                }
            }

            return CreateEventsGroupList(request.Coordinator, eventsCache);
        }
    }
}
