/*
 * Deletes each DTO's entity in turn and returns one event group per object, built from the shared
 * events cache.
 */
using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Communication.Server.Pipelines;
using Lantevan.WinNcc.Communication.Server.Services;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EntityTranslators;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.EventHandling.Common.EventData;
using Lantevan.WinNcc.EventHandling.Server;
using Unity;

namespace Lantevan.WinNcc.Communication.Server
{
    public class DeleteObjectController : ModificationController<DeleteObjectRequest>
    {
        protected override IList<EventsGroupData> ExecuteCore(
            Guid sessionId, DeleteObjectRequest request, IEventsCache eventsCache)
        {
            var groups = new List<EventsGroupData>();

            foreach (BaseDto dto in request.Objects)
            {
                // The translator is chosen by the DTO's runtime type, not its declared type.
                IBaseTranslator2 translator = ServiceLocator.Current.CreateTranslator2(dto.GetType());
                EntityKeyObject keyObject = translator.ConvertDtoToEntityObject(dto);

                // Each object gets its own repository and Save, so objects deleted before a later
                // failure stay deleted.
                using (IEntityRepository repository = ServiceLocator.Current.Resolve<IEntityRepository>())
                {
                    // The repository's own copy of the translated key is deleted.
                    EntityKeyObject localCopy = repository.GetLocalCopy(keyObject);
                    repository.Delete(localCopy);
                    repository.Save();
                }

                groups.Add(CreateEventsGroup(dto, eventsCache));
            }

            return groups;
        }
    }
}
