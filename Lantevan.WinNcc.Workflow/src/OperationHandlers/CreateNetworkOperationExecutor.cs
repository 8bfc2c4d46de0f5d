/*
 * Creates a trusted network from a create operation's Number, Name, Description and
 * OwnGateCoordinator values. The operation is validated first. The network is then built by
 * NetworkFactory, added to the repository, given its description and own gate coordinator, and
 * saved with one Save call. The result carries the network's Id and type.
 */
using System;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Workflow.Properties;

namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
	[OperationExecutor(ObjectType = DomainModel.Network, OperationMode = OperationMode.Create)]
	public class CreateNetworkOperationExecutor : OperationExecutorBase
	{
		protected override OperationResult ExecuteOperation(IOperation operation, IOperationContainerHandlerCache cache, IEntityRepository repository)
		{
			try
			{
				// Validation runs before any value is read, so a missing key surfaces as an
				// ArgumentException with its own resource message rather than as a failed lookup.
				CheckOperation(operation);
				int number = GetValueFromOperationData<int>("Number", operation);
				string name = GetValueFromOperationData<string>("Name", operation);
				string description = GetValueFromOperationData<string>("Description", operation);
				Coordinator ownGateCoordinator = GetValueFromCacheByParameterName<Coordinator>("OwnGateCoordinator", operation, cache, repository);
				NetworkFactory networkFactory = new NetworkFactory();
				Network network = networkFactory.CreateTrustedNetwork(name, number, repository, true);
				repository.Add(network);
				network.Description = description;
				network.SetOwnGateCoordinator(ownGateCoordinator, repository);
				repository.Save();
				// The result is built only after Save, from the saved network's Id.
				return new OperationResult(network.Id, typeof (Network));
			}
			catch (Exception)
			{
				// Any failure, including a validation error, raises a generic network-creation
				// error message and is rethrown; unlike the certificate executor, nothing is
				// logged here.
				RaiseMessageGenerated(MessageBuilder.GetErrorMessageByOperation(DomainModel.Network, string.Empty, OperationMode.Create));
				throw;
			}
		}

		private void CheckOperation(IOperation operation)
		{
			// The checks run in a fixed order and stop at the first failure, so each call reports
			// only one missing item.
			if (operation.OperationMode != OperationMode.Create)
				throw new ArgumentException(Resources.ImpossibleInOperationOfCreationProccessOtherOperation);
			if (!operation.OperationData.Contains("Number"))
				throw new ArgumentException(Resources.ImpossibleInOperationOfCreationProcessOperationWithoutDataAboutNumber);
			if (!operation.OperationData.Contains("Name"))
				throw new ArgumentException(Resources.ImpossibleInOperationOfCreationProcessDataWithoutNetworkName);
			if (!operation.OperationData.Contains("Description"))
				throw new ArgumentException(Resources.ImpossibleInOperationOfCreationProcessDataWithoutNetworkDescription);
			if (!operation.OperationData.Contains("OwnGateCoordinator"))
				throw new ArgumentException(Resources.ImpossibleInOperationOfCreationProcessDataWithoutGateCoordinator);
		}
	}
}
