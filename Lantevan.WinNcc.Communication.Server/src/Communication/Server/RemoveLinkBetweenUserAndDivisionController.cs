using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Communication.Server.Pipelines;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Journal;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Helpers;
using Lantevan.WinNcc.EventHandling.Common.EventData;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.ExceptionHandling;
using Lantevan.WinNcc.Journals.AuditLogging;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.Communication.Server
{
	/// <summary>
	/// Контроллер по отвязке пользователя от подразделения.
	/// </summary>
	public class RemoveLinkBetweenUserAndDivisionController : ModificationController<RemoveLinkBetweenUserAndDivisionRequest>
	{
		/// <summary>
		/// Each division-user pair is processed and saved independently.
		/// </summary>
		protected override IList<EventsGroupData> ExecuteCore(Guid sessionId, RemoveLinkBetweenUserAndDivisionRequest request, IEventsCache eventsCache)
		{
			// перебираем в цикле всех пользователей 
			foreach (var division in request.Divisions)
			{
				foreach (var user in request.Users)
				{
					using (var entityRepository = ServiceLocator.Current.Resolve<IEntityRepository>())
					{
						try
						{
							// берем пользователя и подразделение
							var divisionEntity = entityRepository.GetById<Division>(division.Id);
							var userEntity = entityRepository.GetById<User>(user.Id);

							userEntity.RemoveLinkWithDivision(divisionEntity, entityRepository);
							entityRepository.Save();
						}
						catch (Exception exception)
						{
							ExceptionHandlerHelper.AddExceptionInfoInEventsData(exception, eventsCache);
						}
					}
				}
			}

			// The source side decides which first element the returned events are built from.
			if (request.IsSourceUser)
				return CreateEventsGroupList(request.Users.First(), eventsCache);
			else
				return CreateEventsGroupList(request.Divisions.First(), eventsCache);
		}

        protected override bool Validate(RemoveLinkBetweenUserAndDivisionRequest request)
        {
            return ValidateOneToManyRequest(request.Users, request.Divisions);
        }
	}
}
