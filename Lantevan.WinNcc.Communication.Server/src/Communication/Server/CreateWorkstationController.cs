/*
 * Creates network nodes from the DTOs in a request, each in its own ReadCommitted unit of work, so
 * one failure is recorded in the events cache while the other nodes still go through. Every DTO
 * yields one events group, whether or not it succeeded. After the loop, a
 * NeedToCheckPropertiesInAllOpenNetworks event is raised and the request's templates are applied
 * to the created nodes, unless some event reports PropertiesOverridedByDistributionNode.
 * CreateWorkstation does the per-node work: it translates the DTO, registers roles from settings,
 * optionally creates a user, and saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using Lantevan.WinNcc.EntityTranslators;
using Lantevan.WinNcc.Workflow;
using System.Data;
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
using Lantevan.WinNcc.Contracts.Settings;
using Lantevan.WinNcc.ExceptionHandling;
using Lantevan.WinNcc.Core.Logging;

namespace Lantevan.WinNcc.Communication.Server
{
    public sealed class CreateWorkstationController : ModificationController<CreateWorkstationRequest>
    {
        #region Реализация Controller
        /// <summary>
        /// Выполняет операцию создания узла.
        /// </summary>
        protected override IList<EventsGroupData> ExecuteCore(Guid sessionId, CreateWorkstationRequest request, IEventsCache eventsCache)
        {
            IList<EventsGroupData> list = new List<EventsGroupData>();
            // One NetworkNodeService instance serves every node in the loop and also the template
            // step after it.
            var networkNodeService = new NetworkNodeService();
            // Collects ids only of nodes for which CreateWorkstation returned, so DTOs that failed
            // there are left out of template application.
            List<int> createdWorkstationIds = new List<int>();
            foreach (var workstationDto in request.WorkstationDtos)
            {
                try
                {
                    // Транзакция применяется к каждому создаваемому узлу по отдельности,
                    // чтобы при возникновении ошибки в обработке одного из них
                    // не отменялась обработка остальных.
                    using (var unitOfWork = UnitOfWork.OpenInTransaction(System.Data.IsolationLevel.ReadCommitted))
                    {
                        var createdWorkstation = CreateWorkstation(request, eventsCache, workstationDto, networkNodeService);

                        createdWorkstationIds.Add(createdWorkstation.Id);
                        unitOfWork.Complete();
                    }
                }
                catch (Exception exc)
                {
                    // The exception is not rethrown. Its details go into the events cache, and the
                    // unit of work is disposed without Complete being called for this node.
                    ExceptionHandlerHelper.AddExceptionInfoInEventsData(exc, eventsCache);
                }
                finally
                {
                    // Runs on success and failure alike, so the returned list holds one group per
                    // DTO, in request order.
                    list.Add(CreateEventsGroup(workstationDto, eventsCache));
                }
            }

            // Если не было ни одного сообщения от OnCreate()-метода, которые означали бы,
            // что свойства переданы из АРМ администратора, то в любом случае необходимо
            // переопределить свойства новых узлов
            if (!list.SelectMany(x => x.EventsList).OfType<InformationData>()
                .Any(item => item.MessageType == EventHandling.Common.MessageType.PropertiesOverridedByDistributionNode))
            {
                // The check spans the events of every group, so one
                // PropertiesOverridedByDistributionNode message from any node skips this step for
                // all created nodes. For example, with three nodes and one such message, none of
                // the three gets templates here.
                var information = new InformationData { MessageType = EventHandling.Common.MessageType.NeedToCheckPropertiesInAllOpenNetworks };
                SingletonEventPublisher.Instance.RaiseEvents(sessionId, request.RequestId, information);
                // If every node failed, createdWorkstationIds is empty, but the call is still
                // made.
                networkNodeService.ApplyTemplatesForNewNode(sessionId, request.TemplateIds, createdWorkstationIds,
                                                    request.RequestId);
            }

            return list;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Builds and saves one workstation inside the caller's unit of work. Any exception raised
        /// here propagates to the catch in ExecuteCore.
        /// </summary>
        private static Workstation CreateWorkstation(
            CreateWorkstationRequest request,
            IEventsCache eventsCache,
            WorkstationDto workstationDto,
            NetworkNodeService networkNodeService)
        {
            var settingManager = ServiceLocator.Current.Resolve<ISettingsManager>();
            var entityRepository = ServiceLocator.Current.Resolve<IEntityRepository>();
            var userFactory = ServiceLocator.Current.Resolve<UserFactory>();
            var factory = ServiceLocator.Current.Resolve<AppliedTaskRegistrationFactory>();

            var translator = ServiceLocator.Current.Resolve<WorkstationTranslator>();

            var workStation = (Workstation)translator.ConvertDtoToEntityObject(workstationDto);

            // A null translation result becomes an InvalidOperationException, which the caller
            // records in the events cache like any other failure.
            if (workStation == null)
            {
                var ex = new InvalidOperationException(Workflow.Properties.Resources.EntityIsNullExceptionMessage);
                throw ex;
            }

            networkNodeService.RegisterRolesBySettings(
                                        workStation,
                                        entityRepository,
                                        settingManager,
                                        factory,
                                        eventsCache);

            // A user is created only when the request asks for it, and only after the roles have
            // been registered.
            if (request.NeedsCreateUserOnWorkstation)
            {
                networkNodeService.CreateAndRegisterUser(
                                        workStation,
                                        userFactory,
                                        entityRepository,
                                        eventsCache);
            }

            // Save comes after the roles and the optional user, so all of them are saved together
            // before the caller calls Complete.
            entityRepository.Save();

            return workStation;
        }

        #endregion
    }
}
