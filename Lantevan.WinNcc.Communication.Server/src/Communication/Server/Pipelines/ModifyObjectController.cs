using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.EntityTranslators;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.EventData;
using Lantevan.WinNcc.ServiceLocation;

namespace Lantevan.WinNcc.Communication.Server.Pipelines
{
    /// <summary>
    /// Контроллер для команд, служащих для изменения состояния одного объекта из существующих.
    /// </summary>
    /// <typeparam name="T">Тип запроса, денного контроллера.</typeparam>
    public class ModifyObjectController<T> : ModificationController<T>
        where T:ModifyObjectRequest
    {
        /// <summary>
        /// Выполяет изменение объектов.
        /// </summary>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <param name="request">Запрос</param>
        /// <param name="eventsCache">Хранилище входящих событий.</param>
        /// <returns>Ответ.</returns>
        protected override IList<EventsGroupData> ExecuteCore(Guid sessionId, T request, IEventsCache eventsCache)
        {
            var result = new List<EventsGroupData>();

            foreach (BaseDto obj in request.ObjectsToModify)
            {
                // A translator is created per object from its runtime type, so a list may mix DTO
                // types.
                IBaseTranslator2 translator = ServiceLocator.Current.CreateTranslator2(obj.GetType());
                translator.ConvertDtoToEntityObject(obj);

                // One events group per object, in the same order as ObjectsToModify; an empty list
                // yields an empty result.
                result.Add(CreateEventsGroup(obj, eventsCache));
            }
            return result;
        }
    }
}
