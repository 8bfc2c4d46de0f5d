/*
 * Updates a user from operation data, then saves once. The mode must be Update and the data must
 * carry an Id; otherwise an ArgumentException is thrown. Once the user is resolved, the name,
 * collective type identifier and aliases are applied in that order. The collective type identifier
 * and the aliases change only when their keys are present. A failure raises an error message built
 * from the user, which is null if the failure came before the lookup, and rethrows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Workflow.Properties;

namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
	/// <summary>
	/// Выполнитель операций обновления пользователя
	/// </summary>
	[OperationExecutor(ObjectType = DomainModel.User, OperationMode = OperationMode.Update)]
	public class UpdateUserOperationExecutor : OperationExecutorBase
	{
		/// <inheritdoc />
		protected override OperationResult ExecuteOperation(IOperation operation,
			IOperationContainerHandlerCache cache, IEntityRepository repository)
		{
			// Declared before the try block so the catch can pass it, still null if it was never
			// resolved, to the message builder.
			User user = null;

			try
			{
				if (operation.OperationMode != OperationMode.Update)
				{
					throw new ArgumentException(Resources.ImpossibleInOperationOfUserUpdationProcessOperationOfOtherType);
				}

				if (!operation.OperationData.Contains(OperationProperties.Id))
				{
					throw new ArgumentException(Resources.ImpossibleInOperationOfUserUpdationProcessDataWithoutId);
				}

				user = GetValueFromCacheByParameterName<User>(OperationProperties.Id, operation, cache, repository);

				SetName(user, operation, repository);

				SetCollectiveTypeIdentifier(user, operation);
                
                SetUserAliases(user, operation, repository);

				repository.Save();

				return new OperationResult(user.Id, user.GetType());
			}
			catch (Exception)
			{
				RaiseMessageGenerated(MessageBuilder.GetErrorMessageByOperation(operation.ObjectType, user, operation.OperationMode));
				throw;
			}
		}

		/// <summary>
		/// When the key is absent, the user's current identifier is left as it is.
		/// </summary>
		private void SetCollectiveTypeIdentifier(User user, IOperation operation)
		{
			if (operation.OperationData.Contains(OperationProperties.CollectiveTypeIdentifier))
			{
				var collectiveTypeIdentifier = GetValueFromOperationData<int>(OperationProperties.CollectiveTypeIdentifier, operation);
				user.CollectiveTypeIdentifier = collectiveTypeIdentifier;
			}
		}

        /// <summary>
        /// When the key is present, the alias strings are turned into alias objects by the factory
        /// and handed to the user in one call. When the key is absent, the aliases are not touched.
        /// </summary>
        private void SetUserAliases(User user, IOperation operation, IEntityRepository repository)
        {
            if (operation.OperationData.Contains(OperationProperties.UserAliases))
            {
                var userAliasFactory = CreateRepositoryDependentObject<UserAliasFactory>(repository);
                // ToArray reads the supplied sequence once before the factory uses it.
                var aliases = GetValueFromOperationData<IEnumerable<string>>(OperationProperties.UserAliases, operation).ToArray();
                user.SetUserAliases(userAliasFactory.Create(aliases, user).ToList(), repository);
            }
        }
    }
}
