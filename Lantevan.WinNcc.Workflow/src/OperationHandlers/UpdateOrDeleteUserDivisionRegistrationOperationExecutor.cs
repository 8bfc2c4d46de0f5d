/*
 * Finds a user's registration in a division and, depending on the mode, either deletes it or sets
 * its IsOpen flag. The user and the division are resolved from the cache. The registration is then
 * queried by both of their ids. If no registration matches, ObjectNotFoundException is thrown and
 * reported like any other failure. Error messages carry the user and division names when they were
 * resolved.
 */
using System;
using System.Data;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Workflow.Properties;

namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
	/// <summary>
	/// Выполнитель операций обновления и удаления регистрации пользователя в подчиненной сети.
	/// </summary>
	[OperationExecutor(ObjectType = DomainModel.UserDivisionRegistration, OperationMode = OperationMode.Update)]
    [OperationExecutor(ObjectType = DomainModel.UserDivisionRegistration, OperationMode = OperationMode.Delete)]
	public class UpdateOrDeleteUserDivisionRegistrationOperationExecutor : OperationExecutorBase
	{
		/// <inheritdoc />
		protected override OperationResult ExecuteOperation(IOperation operation, IOperationContainerHandlerCache cache, IEntityRepository repository)
		{
			// These stay empty until both objects are resolved, so early failures produce a
			// message without names.
			var userName = string.Empty;
			var divisionName = string.Empty;

			try
			{
				// Any mode other than Update or Delete is rejected before any lookup.
				if (operation.OperationMode != OperationMode.Update && operation.OperationMode != OperationMode.Delete)
				{
					throw new ArgumentException(Resources.OperationTypeMustBeUpdateOrDelete);
				}

				var user = GetValueFromCacheByParameterName<User>(OperationProperties.User, operation, cache, repository);
				var division = GetValueFromCacheByParameterName<Division>(OperationProperties.Division, operation, cache, repository);

				userName = user.Name;
				divisionName = division.Name;

			    var query = new QueryObject(DomainModel.UserDivisionRegistration);
				query.Filters.AddProperty(OperationProperties.User, user.Id);
				query.Filters.AddProperty(OperationProperties.Division, division.Id);

				// OfRealType keeps only UserDivisionRegistration objects, and the first match is
				// taken.
				var registration = repository.GetEntityObjectsByQuery(query).OfRealType<UserDivisionRegistration>().FirstOrDefault();

				if (registration == null)
				{
					throw new ObjectNotFoundException(MessageBuilder.GetNotExistingErrorMessage(operation.ObjectType, user.Name, division.Name, operation.OperationMode));
				}

				bool isOpen;
				// The result of the read is ignored, so in Update mode IsOpen gets whatever the
				// out value holds, even when the key is absent.
				TryGetValueFromOperationData(OperationProperties.IsOpen, operation, out isOpen);

				if (operation.OperationMode == OperationMode.Delete)
				{
				    repository.Delete(registration);
				}
				else
				{
					registration.IsOpen = isOpen;
				}

				repository.Save();

				// In Delete mode the result still reports the id of the registration that was just
				// deleted.
				return new OperationResult(registration.Id, registration.GetType());
			}
			catch (Exception)
			{
				RaiseMessageGenerated(MessageBuilder.GetErrorMessageByOperation(operation.ObjectType, userName, divisionName, operation.OperationMode));
				throw;
			}
		}
	}
}
