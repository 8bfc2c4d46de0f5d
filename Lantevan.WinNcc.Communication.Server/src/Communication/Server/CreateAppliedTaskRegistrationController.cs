/*
 * Creates applied-task registrations one DTO at a time. Each DTO is translated into an
 * AppliedTaskRegistration. When the task's code is in a fixed set of four, a manual Modified event
 * for the registration's network node is posted before the repository is saved. A failure on one
 * DTO is recorded in the events cache and the loop moves on. Every DTO, failed or not, adds one
 * events group to the result.
 */
namespace Lantevan.WinNcc.Communication.Server
{
    using System;
    using System.Collections.Generic;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Requests;
    using Lantevan.WinNcc.EntityTranslators;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.EventHandling.Common.EventData;
    using Lantevan.WinNcc.EventHandling.Server;
    using Lantevan.WinNcc.ExceptionHandling;
    using Lantevan.WinNcc.KcaInteraction;
    using Lantevan.WinNcc.ServiceLocation;
    using Pipelines;

    using Edm;

    public class CreateAppliedTaskRegistrationController : ModificationController<CreateAppliedTaskRegistrationRequest>
    {
        protected override IList<EventsGroupData> ExecuteCore(
            Guid sessionId, 
            CreateAppliedTaskRegistrationRequest request, 
            IEventsCache eventsCache)
        {
            List<EventsGroupData> eventGroupData = new List<EventsGroupData>();

            foreach (var appliedTaskRegistrationDto in request.AppliedTaskRegistrationDtos)
            {
                // The try covers one DTO only, so an exception from translation, posting or saving
                // does not stop the remaining DTOs.
                try
                {
                    var appliedTaskRegistrationTranslator = ServiceLocator.Current.CreateTranslator2(
                        typeof(AppliedTaskRegistration));
                    AppliedTaskRegistration appliedTaskRegistration =
                        (AppliedTaskRegistration)
                        appliedTaskRegistrationTranslator.ConvertDtoToEntityObject(appliedTaskRegistrationDto);

                    using (var repository = RepositoryFactory.Create())
                    {
                        // Оповестить КБА
                        AppliedTaskNumber taskCode = appliedTaskRegistration.AppliedTask.Code;
                        if (kbAppliedTaskNumbers.Contains(taskCode))
                        {
                            // The event is sent through the repository's connection string, by
                            // node id, before repository.Save runs. It is therefore already posted
                            // if the save fails.
                            MessageWriter.PostEventManually(
                                repository.ConnectionString,
                                appliedTaskRegistration.NetworkNode.Id,
                                DomainModel.NetworkNode,
                                KcaDomainEventType.Modified);
                        }

                        repository.Save();
                    }
                }
                catch (Exception exception)
                {
                    ExceptionHandlerHelper.AddExceptionInfoInEventsData(exception, eventsCache);
                }
                finally
                {
                    // Running this in finally gives exactly one group per DTO, in request order.
                    // For a failed DTO, the group is built after the exception info was added to
                    // the cache.
                    eventGroupData.Add(this.CreateEventsGroup(appliedTaskRegistrationDto, eventsCache));
                }
            }

            return eventGroupData;
        }

        /// <summary>
        /// Tasks whose code is outside this set are registered without the extra node event.
        /// </summary>
        private readonly HashSet<AppliedTaskNumber> kbAppliedTaskNumbers = new HashSet<AppliedTaskNumber>
            {
                AppliedTaskNumber.KCAKC1,
                AppliedTaskNumber.KCAKC2,
                AppliedTaskNumber.KCAKCServerODBCArchive,
                AppliedTaskNumber.KCAKSServer
            };
    }
}
