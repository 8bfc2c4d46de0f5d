/*
 * Converts each DTO of a request into an entity through a translator chosen by the DTO's runtime
 * type, and collects one events group per converted DTO. Collective restriction failures are
 * gathered across all DTOs and reported together at the end as one business rule error. Any other
 * exception leaves at once.
 */
namespace Lantevan.WinNcc.Communication.Server
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Contracts.Dto;
    using Contracts.Requests;

    using EventHandling.Common.EventData;
    using Edm;
    using ExceptionHandling;
    using Edm.Repositories;
    using EntityTranslators;
    using ServiceLocation;
    using Edm.NHibernate.Utils;
    using Exceptions;
    using Contracts.Enumerations;
    using Edm.Extensions;

    using Properties;
    using Workflow.Properties;
    using Server.Pipelines;
    using Contracts;

    public class CreateObjectController : ModificationController<CreateObjectRequest>
    {
        protected override System.Collections.Generic.IList<EventsGroupData> ExecuteCore(System.Guid sessionId, CreateObjectRequest request, EventHandling.Common.IEventsCache eventsCache)
        {
            var eventsGroupList = new List<EventsGroupData>();
            var collectiveExceptionBlockingNodesList = new List<string>();
            foreach (var dto in request.Objects)
            {
                try
                {
                    this.ConvertToEntity(dto, eventsGroupList, eventsCache);
                }
                catch (CollectiveRestrictionException collectRestrictionException)
                {
                    // Only this exception type is caught, so the remaining DTOs are still
                    // processed.
                    collectiveExceptionBlockingNodesList.AddRange(collectRestrictionException.BlockingNodes);
                }
            }

            // When any blocking nodes were gathered, this throws, so the collected event groups
            // are not returned.
            ThrowIfBlockingNodes(collectiveExceptionBlockingNodesList);
            return eventsGroupList;
        }

        private static void ThrowIfBlockingNodes(List<string> collectiveExceptionBlockingNodesList)
        {
            if (collectiveExceptionBlockingNodesList.Any())
            {
                // Names are de-duplicated and placed one per line. For example, the blocking lists
                // A and A, B become the lines A and B.
                var blockingNodes = string.Join(Environment.NewLine, collectiveExceptionBlockingNodesList.Distinct());
                throw new BusinessRuleException(Properties.Resources.UnableToAddUserToDivisionNeedsUpdateVariant + Environment.NewLine + blockingNodes);
            }
        }

        private void ConvertToEntity(BaseDto dto, List<EventsGroupData> events, EventHandling.Common.IEventsCache eventsCache)
        {
            IBaseTranslator2 translator = ServiceLocator.Current.CreateTranslator2(dto.GetType());
            translator.ConvertDtoToEntityObject(dto);
            // The group is added only after a conversion that did not throw.
            events.Add(CreateEventsGroup(dto, eventsCache));
        }
    }
}
