/*
 * Deletes the user–division registrations listed in the request, each through DeleteRegistration
 * with its own repository. A failure is recorded in eventsCache and the loop continues, so the
 * result holds events groups only for registrations that were fully processed.
 */
using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Communication.Server.Pipelines;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common.EventData;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.ExceptionHandling;
using Lantevan.WinNcc.Journals.AuditLogging;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.Communication.Server
{
	/// <summary>
	/// Контроллер по удалению регистрации пользователя и подразделения.
	/// </summary>
	public sealed class RemoveUserFromDivisionController : ModificationController<RemoveUserFromDivisionRequest>
	{
		#region Методы

		protected override IList<EventsGroupData> ExecuteCore(Guid sessionId, RemoveUserFromDivisionRequest request, IEventsCache eventsCache)
		{
			List<EventsGroupData> result = new List<EventsGroupData>();

			foreach (UserDivisionRegistrationDto userDivisionRegistrationDto in request.UserDivisionRegistrations)
			{
				try
				{
					DeleteRegistration(request, userDivisionRegistrationDto);

					result.Add(CreateEventsGroup(userDivisionRegistrationDto, eventsCache));
				}
				catch (Exception exception)
				{
					ExceptionHandlerHelper.AddExceptionInfoInEventsData(exception, eventsCache);
				}
			}

			return result;
		}

		private static void DeleteRegistration(RemoveUserFromDivisionRequest request,
			UserDivisionRegistrationDto userDivisionRegistrationDto)
		{
			using (var entityRepository = ServiceLocator.Current.Resolve<IEntityRepository>())
			{
				var userDivisionRegistrationEntity = entityRepository.GetById<UserDivisionRegistration>(userDivisionRegistrationDto.Id);

				// User and Division are read before the registration is deleted, so both are still
				// at hand for the optional link removal.
				var userEntity = userDivisionRegistrationEntity.User;
				var division = userDivisionRegistrationEntity.Division;

				// The registration is detached on the division's side before the repository
				// delete.
				division.DeleteUserDivisionRegistration(userDivisionRegistrationEntity);
				entityRepository.Delete(userDivisionRegistrationEntity);
				// The deletion is saved before the link removal. An exception from
				// RemoveLinkWithDivision therefore leaves the registration gone while its DTO gets
				// no events group.
				entityRepository.Save();

				// The link removal runs only when DeleteUserDivisionLink is set, and it is saved
				// separately.
				if (request.DeleteUserDivisionLink)
				{
					userEntity.RemoveLinkWithDivision(division, entityRepository);
					entityRepository.Save();
				}
			}
		}

		#endregion
	}
}
