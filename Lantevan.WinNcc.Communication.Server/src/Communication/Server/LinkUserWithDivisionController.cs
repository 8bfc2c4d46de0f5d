/*
 * Links every user in a request with every division in it and returns the domain events collected
 * in the cache to the client. Each pair gets its own repository and Save call. A failure for one
 * pair is written into the events cache and the loops go on, so one bad pair does not stop the
 * others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Communication.Server.Pipelines;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.EventData;
using Lantevan.WinNcc.ExceptionHandling;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.Communication.Server
{
    /// <summary>
    /// Контроллер для <see cref="LinkUserWithDivisionRequest"/>.
    /// </summary>
    public class LinkUserWithDivisionController : ModificationController<LinkUserWithDivisionRequest>
    {
        /// <summary>
        /// Выполняет действия, необходимые для обработки конкретных разновидностей запросов типа <see cref="LinkUserWithDivisionRequest"/>.
        /// </summary>
        /// <param name="sessionId">ID текущей сессии.</param>
        /// <param name="request">Запрос.</param>
        /// <param name="eventsCache">Кэш событий.</param>
        /// <returns>Список <see cref="EventsGroupData"/>, содержащий информацию о событиях предметной области для отправки клиенту.</returns>
        protected override IList<EventsGroupData> ExecuteCore(Guid sessionId, LinkUserWithDivisionRequest request, IEventsCache eventsCache)
        {
            // Each user and division pair is handled on its own. For 2 users and 3 divisions this
            // resolves 6 repositories and calls Save 6 times.
            foreach (var user in request.Users)
            {
                foreach (DivisionDto division in request.Divisions)
                {
                    using (IEntityRepository repo = ServiceLocator.Current.Resolve<IEntityRepository>())
                    {
                        try
                        {
                            var divisionEntity = repo.GetById<Division>(division.Id);
                            var userEntity = repo.GetById<User>(user.Id);
                            userEntity.LinkWithDivision(divisionEntity, repo);
                            repo.Save();
                        }
                        catch (Exception ex)
                        {
                            // Recording the exception in the events cache lets the client receive
                            // it with the resulting events, while the remaining pairs are still
                            // processed.
                            ExceptionHandlerHelper.AddExceptionInfoInEventsData(ex, eventsCache);
                        }
                    }
                }
            }

            // The flag picks the object the returned events group is built around: the first user
            // when users are linked to divisions, otherwise the first division.
            if (request.LinkUserToDivisions)
            {
                return CreateEventsGroupList(request.Users.First(), eventsCache);
            }

            return CreateEventsGroupList(request.Divisions.First(), eventsCache);
        }

        protected override bool Validate(LinkUserWithDivisionRequest request)
        {
            return ValidateOneToManyRequest(request.Users, request.Divisions);
        }
    }
}
