/*
 * Creates a division or renames an existing one, depending on the operation mode, and then saves
 * the repository. In Create mode it resolves the parent network from the cache. If the operation
 * data carries a collective type identifier, it first looks for a division already in that network
 * with the same identifier and creates one only when none is found. In Update mode it looks the
 * division up by its Id parameter and changes only its name. Any failure raises an error message
 * naming the division and rethrows the exception.
 */
using System;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
	/// <summary>
	/// Выполнитель операций создания или обновления подчиненной НЦС
	/// </summary>
	[OperationExecutor(ObjectType = DomainModel.Division, OperationMode = OperationMode.Create)]
	[OperationExecutor(ObjectType = DomainModel.Division, OperationMode = OperationMode.Update)]
	public class CreateDivisionOperationExecutor : OperationExecutorBase
	{
		/// <inheritdoc />
		protected override OperationResult ExecuteOperation(IOperation operation, IOperationContainerHandlerCache cache,
			IEntityRepository repository)
		{
			// The name is declared outside the try block so the catch can put it in the error
			// message; it stays empty if reading the name itself fails.
			var divisionName = string.Empty;
			try
			{
				divisionName = GetValueFromOperationData<string>(OperationProperties.Name, operation);

				Division division;
				if (operation.OperationMode == OperationMode.Create)
				{
					var divisionFactory = CreateRepositoryDependentObject<DivisionFactory>(repository);
					var network = GetValueFromCacheByParameterName<Network>(OperationProperties.Network, operation,
						cache, repository);

					if (operation.OperationData.Contains(OperationProperties.CollectiveTypeIdentifier))
					{
						var collectiveTypeIdentifier = GetValueFromOperationData<int>(OperationProperties.CollectiveTypeIdentifier, operation);

						// Looking up first means a repeated create with the same identifier
						// returns the existing division, and that division keeps its current name
						// rather than taking divisionName.
						division = GetExistingDivision(collectiveTypeIdentifier, network.Id, repository);

						if (division == null)
						{
							division = divisionFactory.Create(divisionName, network, collectiveTypeIdentifier);
						}
					}
					else
					{
						division = divisionFactory.Create(divisionName, network);
					}
				}
				else
				{
					division = GetValueFromCacheByParameterName<Division>(OperationProperties.Id, operation, cache, repository);
					division.SetName(divisionName, repository);
				}

				repository.Save();

				return new OperationResult(division.Id, division.GetType());
			}
			catch
			{
				RaiseMessageGenerated(MessageBuilder.GetErrorMessageByOperation(operation.ObjectType, divisionName,
					operation.OperationMode));
				// A bare throw rethrows the original exception, so callers still see the failure
				// after the message is raised.
				throw;
			}
		}

		/// <summary>
		/// Returns the first division whose network id and collective type identifier both match,
		/// or null when none match. If several match, the one returned depends on the order the
		/// repository yields them in.
		/// </summary>
		private Division GetExistingDivision(int collectiveTypeId, int networkId, IEntityRepository repository)
		{
			var query = new Contracts.QueryObjects.QueryObject(DomainModel.Division);
			query.Filters["Network.Id"] = networkId;
			query.Filters[OperationProperties.CollectiveTypeIdentifier] = collectiveTypeId;
			return repository.GetEntityObjectsByQuery<Division>(query).FirstOrDefault();
		}
	}
}
