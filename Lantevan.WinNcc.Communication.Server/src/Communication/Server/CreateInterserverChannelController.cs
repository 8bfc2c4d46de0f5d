/*
 * Links one coordinator to several others by interserver channels. For each coordinator in the
 * request list, it loads both entities, creates a channel marked with the InterserverChannel
 * reason, and saves. It then builds the events group list for the main coordinator.
 */
using System;
using System.Collections.Generic;
using System.Transactions;
using Unity;
using Lantevan.WinNcc.EntityTranslators;
using Lantevan.WinNcc.Workflow;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.EventData;
using Lantevan.WinNcc.Wrappers;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Communication.Server.Pipelines;
using Lantevan.WinNcc.EventHandling.Server;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Communication.Server
{
    public class CreateInterserverChannelController : ModificationController<CreateInterserverChannelRequest>
    {
        #region Реализация Controller
        /// <summary>
        /// Выполняет операцию CreateInterserverChannel(CoordinatorDto coordinator, CoordinatorDto linkedCoordinator).
        /// </summary>
        protected override IList<EventsGroupData> ExecuteCore(Guid sessionId, CreateInterserverChannelRequest request, IEventsCache eventsCache)
        {
            foreach (var dto in request.ListOfCoordinators)
            {
                // A fresh repository per linked coordinator gives each channel its own Save.
                // Nothing is caught, so an exception ends the loop after earlier iterations have
                // already called Save.
                using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
                {
                    // The main coordinator is loaded again in every iteration because each
                    // repository is disposed at the end of its block.
                    var coordinator = repository.GetById<Coordinator>(request.Coordinator.Id);
                    var linkedCoordinator = repository.GetById<Coordinator>(dto.Id);
                    coordinator.CreateInterserverChannel(linkedCoordinator, repository, 
                        TechnicalLinkReasons.InterserverChannel);

                    repository.Save();
                }
            }
            // An empty list changes nothing but still returns the events group list.
            return CreateEventsGroupList(request.Coordinator, eventsCache);
        }
        #endregion
    }
}
