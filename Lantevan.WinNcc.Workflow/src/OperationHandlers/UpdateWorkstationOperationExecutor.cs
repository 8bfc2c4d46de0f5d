/*
 * Applies a partial update to a workstation. It checks the mode and the Id, resolves the
 * workstation, and then runs a fixed sequence of setters. Most setters act only when their key is
 * in the operation data. Next it registers the workstation in default roles and saves. After the
 * save, if the operation is a template applied to a workstation that has the Ncc applied task, it
 * throws BusinessRuleException. The same condition makes the coordinator setter skip its work. A
 * failure raises an error message built from the workstation, which may be null, and rethrows.
 */
using System;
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
	/// Выполнитель операций обновления АБО
	/// </summary>
	[OperationExecutor(ObjectType = DomainModel.Workstation, OperationMode = OperationMode.Update)]
	public class UpdateWorkstationOperationExecutor : NetworkNodeOperationExecutorBase
	{
		/// <inheritdoc />
		protected override OperationResult ExecuteOperation(IOperation operation, IOperationContainerHandlerCache cache,
			IEntityRepository repository)
		{
			// Declared outside the try block so the catch can pass it, possibly null, to the
			// message builder.
			Workstation workstation = null;

			try
			{
				// The mode and Id guards throw before anything is read or changed.
				if (operation.OperationMode != OperationMode.Update)
				{
					throw new ArgumentException(Resources.ImpossibleInOperationOfAboUpdationProcessOperationOfAnotherType);
				}

				if (!operation.OperationData.Contains(OperationProperties.Id))
				{
					throw new ArgumentException(Resources.ImpossibleInOperationOfAboUpdationProcessDataWithoutId);
				}

				workstation =
					GetValueFromCacheByParameterName<Workstation>(OperationProperties.Id, operation, cache, repository);

				// The setters run in this order, and all of them write into the same workstation
				// before the single save below.
				SetIpLirSettings(workstation, operation, repository);
				SetMftpAddresses(workstation, operation);
				SetSmtpAddress(workstation, operation);
				SetName(workstation, operation, repository);
				SetCoordinatorForWorkstation(workstation, operation, cache, repository);
				SetNumberOnCoordinator(workstation, operation);
				SetIPAddressesServer(workstation, operation, cache, repository);

				RegisterInDefaultRoles(repository, workstation, operation);
				repository.Save();

			    // This check comes after the save, so the exception is raised once the other
			    // changes have already been saved.
			    if (ApplyingTemplateToNcc(workstation, operation))
			    {
                    throw new BusinessRuleException(Resources.NccCoordinatorChangingWarning);
			    }

				return new OperationResult(workstation.Id, workstation.GetType());
			}
			catch (Exception)
			{
				RaiseMessageGenerated(MessageBuilder.GetErrorMessageByOperation(operation.ObjectType, workstation,
					operation.OperationMode));
				throw;
			}
		}

		/// <summary>
		/// Returns true only when the operation is a template and any of the workstation's applied
		/// tasks has the Ncc code.
		/// </summary>
		private bool ApplyingTemplateToNcc(Workstation workstation, IOperation operation)
		{
			if (IsTemplate(operation))
			{
				if (workstation.AppliedTasks.Any(task => task.Code == AppliedTaskNumber.Ncc))
				{
					return true;
				}
			}

			return false;
		}

		private void SetCoordinatorForWorkstation(Workstation workstation,
			IOperation operation, IOperationContainerHandlerCache cache, IEntityRepository repository)
		{
            //Этот функционал не должен быть выполнен, если операция присланна из присложения шаблона к НЦС, т.к. этот функционал
            //был выполнен при обновлении аобшетрша для НЦС. После того, как выполнится операция, этот код сработает дважды.
			if (ApplyingTemplateToNcc(workstation, operation))
			{
				return;
			}

			// The Coordinator key takes precedence. CoordinatorNumber is read only when no
			// Coordinator key is present.
			if (operation.OperationData.Contains(OperationProperties.Coordinator))
			{
				var newCoordinator = GetValueFromCacheByParameterName<Coordinator>(OperationProperties.Coordinator,
					operation,
					cache, repository);

				// A Coordinator key that resolves to null passes null to SetCoordinator.
				workstation.SetCoordinator(newCoordinator, repository);
			}
			else if (operation.OperationData.Contains(OperationProperties.CoordinatorNumber))
			{
				var coordinatorNumber = GetValueFromOperationData<int>(OperationProperties.CoordinatorNumber, operation);
				workstation.CoordinatorNumber = coordinatorNumber;

				// Only a number was supplied, so the coordinator reference is cleared and just the
				// number is kept.
				if (!operation.OperationData.Contains(OperationProperties.Coordinator))
				{
					workstation.SetCoordinator(null, repository);
				}
			}
		}

		private void SetIPAddressesServer(Workstation workstation,
			IOperation operation, IOperationContainerHandlerCache cache, IEntityRepository repository)
		{
			// Серверный адрес это инвалидный объект Coordinator
			if (operation.OperationData.Contains(OperationProperties.IpAdressesServer))
			{
				// Resolved as a Coordinator through the cache and passed to SetIPAddressServer;
				// nothing changes when the key is absent.
				var newServerAddress = GetValueFromCacheByParameterName<Coordinator>(OperationProperties.IpAdressesServer,
					operation,
					cache, repository);

				workstation.SetIPAddressServer(newServerAddress, repository);
			}
		}
		
		/// <summary>
		/// When the key is absent, the current number on the coordinator is left unchanged.
		/// </summary>
		private void SetNumberOnCoordinator(Workstation workstation, IOperation operation)
		{
			if (operation.OperationData.Contains(OperationProperties.NumberOnCoordinator))
			{
				workstation.NumberOnCoordinator = GetValueFromOperationData<int>(OperationProperties.NumberOnCoordinator, operation);
			}
		}
	}
}
