/*
 * Applies a partial update to a network. Each of these is changed only when its key is in the
 * operation data: trusted gate coordinator, own gate coordinator, maximum version and software
 * type. The mode must be Update and the data must carry an Id; otherwise an ArgumentException is
 * thrown before anything is read. The repository is saved after each coordinator block and again
 * at the end. A failure raises an error message built from the network, which is null if the
 * failure came before the lookup, and then rethrows.
 */
using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Workflow.Properties;

namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
	/// <summary>
	/// Операция обновления сети
	/// </summary>
	[OperationExecutor(ObjectType = DomainModel.Network, OperationMode = OperationMode.Update)]
	public class UpdateNetworkOperationExecutor : OperationExecutorBase
	{
		/// <inheritdoc />
		protected override OperationResult ExecuteOperation(IOperation operation, IOperationContainerHandlerCache cache,
			IEntityRepository repository)
		{
			// The network stays null until it is resolved, so guard failures pass null to the
			// message builder.
			Network network = null;
			try
			{
				if (operation.OperationMode != OperationMode.Update)
				{
					throw new ArgumentException(Resources.ImpossibleInOperationOfNetworkUpdationProcessOperationOfAnotherType);
				}

				if (!operation.OperationData.Contains(OperationProperties.Id))
				{
					throw new ArgumentException(Resources.ImpossibleInOperationOfNetworkUpdationProcessDataWithoutId);
				}

				network =
					GetValueFromCacheByParameterName<Network>(OperationProperties.Id, operation, cache, repository);

				if (operation.OperationData.Contains(OperationProperties.TrustedGateCoordinator))
				{
					var trustedCoordinator = GetValueFromCacheByParameterName<Coordinator>(OperationProperties.TrustedGateCoordinator, operation,
						cache, repository);

					// A coordinator that resolves to null leaves the current trusted coordinator
					// in place; this path cannot clear it.
					if (trustedCoordinator != null)
					{
						// The setter is called only when the coordinator actually differs,
						// matching the own-coordinator block below.
						if (network.TrustedGateCoordinator == null ||
							!network.TrustedGateCoordinator.Equals(trustedCoordinator))
						{
							network.SetTrustedCoordinator(trustedCoordinator, repository);
						}
					}

					// This save runs whenever the key is present, even when nothing changed.
					repository.Save();
				}

				if (operation.OperationData.Contains(OperationProperties.OwnGateCoordinator))
				{
					var ownCoordinator = GetValueFromCacheByParameterName<Coordinator>(OperationProperties.OwnGateCoordinator, operation,
						cache, repository);

					if (ownCoordinator != null)
					{
						// The setter is skipped when the coordinator is already the own one,
						// so an unchanged value makes no write.
						if (network.OwnGateCoordinator == null ||
							!network.OwnGateCoordinator.Equals(ownCoordinator))
						{
							network.SetOwnGateCoordinator(ownCoordinator, repository);
						}
					}

					repository.Save();
				}

				// MaxVer and SoftwareType are plain assignments, so only the final save below
				// writes them.
				if (operation.OperationData.Contains(OperationProperties.MaximumVersion))
				{
					network.MaxVer = GetValueFromOperationData<int>(OperationProperties.MaximumVersion, operation);
				}

				if (operation.OperationData.Contains(OperationProperties.SoftwareType))
				{
					network.SoftwareType = GetValueFromOperationData<string>(OperationProperties.SoftwareType, operation);
				}
				
				repository.Save();

				return new OperationResult(network.Id, network.GetType());
			}
			catch (Exception)
			{
				RaiseMessageGenerated(MessageBuilder.GetErrorMessageByOperation(operation.ObjectType, network,
					operation.OperationMode));
				throw;
			}
		}
	}
}
