using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Contracts.Settings;
using Lantevan.WinNcc.Directories;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Workflow;
using Unity;
using Lantevan.WinNcc.ServiceLocation;

namespace Lantevan.WinNcc.Communication.Server.Pipelines.RplRequestsManager
{
	/// <summary>
	/// Базовый процессор внутренних операций изменения заявки на изменение RPL,.
	/// </summary>
	internal abstract class RplRequestModifyInnerProcessor : RplRequestBaseInnerProcessor
	{
		/// <summary>
		/// Получить операции для удаления задач.
		/// </summary>
		/// <param name="appliedTaskCodes">Перечень кодов прикладных задач.</param>
		/// <param name="retrieveWorkstationOperation">Операция получения текущего рабочего места.</param>
		/// <returns>Перечень операций удаления.</returns>
		protected IEnumerable<IOperation> GetDeleteAppliedTasksOperations(IEnumerable<int> appliedTaskCodes, IOperation retrieveWorkstationOperation)
		{
			var operations = new List<IOperation>();
			foreach (var appliedTaskCode in appliedTaskCodes)
			{
				var retrieveAppliedTaskOperation = GetRetrieveAppliedTaskByCode(appliedTaskCode);
				operations.Add(retrieveAppliedTaskOperation);
				// The lookup of the applied task is queued right before each delete, because the
				// delete refers to it by operation Id.
				var deleteAppliedTaskOperation = OperationFactory.CreateOperation(DomainModel.AppliedTaskRegistration, OperationMode.Delete);
				deleteAppliedTaskOperation.OperationData.Add("NetworkNode", retrieveWorkstationOperation.Id);
				deleteAppliedTaskOperation.OperationData.Add("AppliedTask", retrieveAppliedTaskOperation.Id);
				operations.Add(deleteAppliedTaskOperation);
			}

			return operations;
		}

		/// <summary>
		/// Получить операции для обновления связей НУ.
		/// </summary>
		/// <param name="workstation">Текущее рабочее место.</param>
		/// <param name="workstationOperation">Операция обновления рабочего места.</param>
		/// <param name="retrieveOwnNetworkOperation">Операция получения информации о сети пользователя запроса.</param>
		/// <param name="repository"> Репозиторий сущностей.</param>
		/// <returns>Перечень операций обновления.</returns>
		protected IEnumerable<IOperation> GetLinkOperations(Edm.Workstation workstation, IOperation workstationOperation, IOperation retrieveOwnNetworkOperation, IEntityRepository repository)
		{
			// Links are keyed by a string built from the node's network number and inner
			// identifier, each as four uppercase hex digits plus a trailing "0". For example,
			// network 0x12 with identifier 0x3A gives "0012003A0". The key has to match the
			// NlidList format exactly, or every link will look both added and deleted. The
			// workstation's link to itself is excluded. If two linked nodes produce the same key,
			// ToDictionary throws.
			var currentLinkedNetworkNodes = workstation.LinkedNetworkNodes.Where(item => item.Id != workstation.Id)
				.ToDictionary(key => string.Format("{0:X4}{1:X4}0",
						key.NetworkNumber,
						key.InnerNetworkIdentifier),
					value => value);

			// Except is a set difference, so a duplicate identifier in the request is treated as a
			// single line. Lines in the request but not on the node are added, and lines on the
			// node but not in the request are deleted.
			var addedLines = RplRequestContent.NlidList.Except(currentLinkedNetworkNodes.Keys).ToList();
			var deletedLines = currentLinkedNetworkNodes.Keys.Except(RplRequestContent.NlidList).ToList();

			var operations = new List<IOperation>();
			// Delete operations are queued before add operations. Users links are removed before
			// node links so that collective links never outlive the node link they rely on.
			operations.AddRange(GetDeleteLinksOperations(workstation, deletedLines, currentLinkedNetworkNodes, repository));
			operations.AddRange(CreateLinkNetworkNodesOperations(workstationOperation, retrieveOwnNetworkOperation.Id, addedLines));
			return operations;
		}

		/// <summary>
		/// Получить операции для изменения рабочего места.
		/// </summary>
		/// <param name="operationsContainer">Контейнер операций.</param>
		/// <param name="retrieveWorkstationOperation">Операция для получения рабочего места.</param>
		/// <param name="workstation">Текущее рабочее место.</param>
		protected void UpdateWorkstation(OperationContainerBase operationsContainer, IOperation retrieveWorkstationOperation, Workstation workstation)
		{
			var workstationData = new OperationDataContainer();
			workstationData.Add("Id", retrieveWorkstationOperation.Id);
			// Если не было переданно ни одной роли в запросе, тогда встаем в дефолт.
			if (!RplRequestContent.AppIdList.Any())
			{
				operationsContainer.AddRange(GetUpdateAppliedTasksOperationsBySettings(workstation, retrieveWorkstationOperation));
			}
			else
			{
				var networkNodeRolesWithoutDependents = GetNetworkNodeRolesWithoutDependentRoles(workstation);
				operationsContainer.AddRange(GetUpdateAppliedTasksOperations(networkNodeRolesWithoutDependents, retrieveWorkstationOperation));
			}

			if (RplRequestContent.Node != null && workstation.Name != RplRequestContent.Node)
			{
				//сменилось имя узла
				workstationData.Add<string>("Name", RplRequestContent.Node);
			}

			// The update is added after the role operations. If the name has not changed, it
			// carries only the Id.
			var updateOperation = OperationFactory.CreateOperation(DomainModel.Workstation, OperationMode.Update);
			updateOperation.OperationData = workstationData;
			operationsContainer.Add(updateOperation);
		}

		/// <summary>
		/// Получить дефолтные регистрации ролей.
		/// </summary>
		/// <returns>Список регистраций ролей.</returns>
		private List<AppliedTaskElement> GetDefaultAppliedTaskRegistrations()
		{
			// The settings manager is resolved from the container for each call and disposed after
			// use.
			using (var settingsManager = UnityContainerExtensions.Resolve<ServerSettingsManager>(ServiceLocator.Current))
			{
				var tasksSection = (AppliedTasksSettingsSection)settingsManager.LoadSettings(SettingsType.AppliedTasks);
				// Only enabled default elements count, so disabled ones are treated as roles to
				// remove.
				return tasksSection.WorkstationTaskSettings.Where(element => element.IsEnabled).ToList();
			}
		}

		/// <summary>
		/// Получить операции для удаление связей НУ.
		/// </summary>
		/// <param name="workstation">Текущее рабочее место.</param>
		/// <param name="deletedLines">Удаленные линии связей.</param>
		/// <param name="linkedNetworkNodes">Словарь НУ пользователя запроса.</param>
		/// <param name="repository">Репозиторий.</param>
		/// <returns>Операции для удаление связей.</returns>
		private IEnumerable<IOperation> GetDeleteLinksOperations(
			Edm.Workstation workstation,
			List<string> deletedLines,
			Dictionary<string, NetworkNode> linkedNetworkNodes,
			IEntityRepository repository)
		{
			var operations = new List<IOperation>();
			operations.AddRange(GetDeleteOperationsForUsersLinks(workstation, deletedLines, linkedNetworkNodes, repository));
			operations.AddRange(GetDeleteOperationsForNetworkNodesLinks(workstation, deletedLines, linkedNetworkNodes, repository));
			return operations;
		}

		private IEnumerable<IOperation> GetDeleteOperationsForNetworkNodesLinks(Edm.Workstation workstation,
			List<string> deletedLines,
			Dictionary<string, NetworkNode> linkedNetworkNodes,
			IEntityRepository repository)
		{
			var operations = new List<IOperation>();
			foreach (var deletedLine in deletedLines)
			{
				var networkNode = linkedNetworkNodes[deletedLine];
				// The link to the workstation's coordinator is always kept, even if the request
				// leaves it out. Links to NCC nodes are also never removed here.
				if (networkNode.Id != workstation.CoordinatorId)
				{
					if (!networkNode.IsNcc())
					{
						// The workstation is looked up again for every deleted line, so each
						// delete refers to its own pair of lookup operations.
						var firstNetworkNodeOperation = GetRetrieveNetworkObjectOperationById(workstation.Id, DomainModel.NetworkNode);
						var secondNetworkNodeOperation = GetRetrieveNetworkObjectOperationById(networkNode.Id, DomainModel.NetworkNode);
						operations.Add(firstNetworkNodeOperation);
						operations.Add(secondNetworkNodeOperation);
						var operation = OperationFactory.CreateOperation(DomainModel.NetworkNodesLink, OperationMode.Delete);
						operation.OperationData.Add("FirstNetworkNode", firstNetworkNodeOperation.Id);
						operation.OperationData.Add("SecondNetworkNode", secondNetworkNodeOperation.Id);
						// DelaySave is set on each link delete, so the deletes are not saved one
						// by one as they are created.
						operation.OperationData.Add("DelaySave", true);
						operations.Add(operation);
					}
				}
			}

			return operations;
		}

		/// <summary>
		/// Получить операции для удаления связей пользователей (колл. элементов).
		/// </summary>
		/// <param name="workstation">Текущее рабочее место.</param>
		/// <param name="deletedLines">Удаленные линии связей.</param>
		/// <param name="linkedNetworkNodes">Словарь НУ пользователя запроса.</param>
		/// <param name="repository">Репозиторий.</param>
		/// <returns>Операции для удаления.</returns>
		private IEnumerable<IOperation> GetDeleteOperationsForUsersLinks(Edm.Workstation workstation,
			List<string> deletedLines,
			Dictionary<string, NetworkNode> linkedNetworkNodes,
			IEntityRepository repository)
		{
			var operations = new List<IOperation>();
			var workstationLinks = repository.GetLinkedCollectivesByNetworkNodeId(workstation.Id);
			foreach (var linkedCollective in workstationLinks)
			{
				// A collective link is deleted only if its second node is among the linked nodes
				// and that node's line is being deleted. Links to nodes outside the dictionary
				// give a default pair with a null Value and are skipped.
				var linkedNetworkNode = linkedNetworkNodes.FirstOrDefault(
					item => item.Value.Id == linkedCollective.SecondNetworkNodeID);
				if (linkedNetworkNode.Value != null && deletedLines.Any(item => item == linkedNetworkNode.Key))
				{
					var firstUserOperation = GetRetrieveNetworkObjectOperationById(linkedCollective.FirstLinkableNetworkObjectID, DomainModel.User);
					var secondUserOperation = GetRetrieveNetworkObjectOperationById(linkedCollective.SecondLinkableNetworkObjectID, DomainModel.User);
					operations.Add(firstUserOperation);
					operations.Add(secondUserOperation);
					var linkedCollectiveDeleteOperation = OperationFactory.CreateOperation(DomainModel.UsersLink, OperationMode.Delete);
					linkedCollectiveDeleteOperation.OperationData.Add("FirstUser", firstUserOperation.Id);
					linkedCollectiveDeleteOperation.OperationData.Add("SecondUser", secondUserOperation.Id);
					linkedCollectiveDeleteOperation.OperationData.Add("DelaySave", true);
					operations.Add(linkedCollectiveDeleteOperation);
				}
			}

			return operations;
		}

		/// <summary>
		/// Получить роли НУ в котором отсутствуют зависимые роли.
		/// </summary>
		/// <param name="workstation">Рабочее место.</param>
		/// <returns>Роли НУ.</returns>
		private List<AppliedTaskRegistration> GetNetworkNodeRolesWithoutDependentRoles(Edm.Workstation workstation)
		{
			var nodeTaskRegistrations =
				(from nodeTaskRegistration in workstation.AppliedTaskRegistrations
				 where nodeTaskRegistration.AppliedTask.Code != AppliedTaskNumber.RD_PO
				 select
					 nodeTaskRegistration).ToList();
			return nodeTaskRegistrations;
		}

		/// <summary>
		/// Получить операции для обновления прикладных задач.
		/// </summary>
		/// <param name="nodeTaskRegistrations">Регистрации прикладных задач НУ.</param>
		/// <param name="retrieveWorkstationOperation">Операция для получения текущего рабочего места.</param>
		/// <returns>Перечень операций обновления прикладных задач.</returns>
		private IEnumerable<IOperation> GetUpdateAppliedTasksOperations(List<AppliedTaskRegistration> nodeTaskRegistrations, IOperation retrieveWorkstationOperation)
		{
			// Request application identifiers are mapped to task codes before they are compared
			// with the current registrations.
			var addedRoleCodes = RplRequestContent.AppIdList.Select(x => GetAppliedTaskNumber(x)).ToList();
			var currentRoleCodes = nodeTaskRegistrations.Select(x => (int)x.AppliedTask.Code).ToList();

			var addedNetworkNodeAppliedTasklCodes = addedRoleCodes.Except(currentRoleCodes).ToList();
			var removedNetworkNodeAppliedTaskCodes = currentRoleCodes.Except(addedRoleCodes).ToList();
			var operations = new List<IOperation>();
			operations.AddRange(CreateRegisterNetworkNodeInAppliedTasksOperations(addedNetworkNodeAppliedTasklCodes, retrieveWorkstationOperation));
			operations.AddRange(GetDeleteAppliedTasksOperations(removedNetworkNodeAppliedTaskCodes, retrieveWorkstationOperation));
			return operations;
		}

		/// <summary>
		/// Получить операции обновления прикладных задач по дефолтным настройкам.
		/// </summary>
		/// <param name="workstation">Рабочее место.</param>
		/// <param name="retrieveWorkstationOperation">Операция для получения текущего рабочего места.</param>
		/// <returns>Перечень операций обновления.</returns>
		private IEnumerable<IOperation> GetUpdateAppliedTasksOperationsBySettings(Workstation workstation, IOperation retrieveWorkstationOperation)
		{
			// Если не было переданно ни одной роли в запросе, то используем дефолтные.
			var defaultNetworkNodeAppliedTaskRegistrations = GetDefaultAppliedTaskRegistrations();

			var defaultRoleCodes =
				defaultNetworkNodeAppliedTaskRegistrations.Select(x => (int)x.TaskCode).ToList();
			var currentRoleCodes =
				workstation.AppliedTaskRegistrations.Select(x => (int)x.AppliedTask.Code).ToList();

			// These sequences are deferred, so they are evaluated when enumerated below, against
			// lists that are not changed in between.
			var addedRoleCodes = defaultRoleCodes.Except(currentRoleCodes);
			var removedRoleCodes = currentRoleCodes.Except(defaultRoleCodes);
			var duplicateRoleCodes = currentRoleCodes.Intersect(defaultRoleCodes);
			var operations = new List<IOperation>();
			foreach (var duplicateRoleCode in duplicateRoleCodes)
			{
				// Single throws if the workstation has two registrations with the same code, or if
				// the default settings list one code twice.
				var currentRegistartion = workstation.AppliedTaskRegistrations.Single(x => (int)x.AppliedTask.Code == duplicateRoleCode);
				var defaultRegistartion =
					defaultNetworkNodeAppliedTaskRegistrations.Single(x => (int)x.TaskCode == duplicateRoleCode);
				// If a registration exists but differs from the defaults in permission level,
				// special symbol or additional properties, it is registered again from the default
				// settings rather than deleted and recreated.
				if (!IsRegistrationEquals(currentRegistartion, defaultRegistartion))
				{
					operations.AddRange(
						CreateRegisterNetworkNodeInAppliedTasksOperations(new[] { defaultRegistartion },
							retrieveWorkstationOperation));
				}
			}

			var addedNetworkNodeAppliedTaskRegistrations =
				defaultNetworkNodeAppliedTaskRegistrations.Where(x => addedRoleCodes.Contains((int)x.TaskCode));
			operations.AddRange(CreateRegisterNetworkNodeInAppliedTasksOperations(
				addedNetworkNodeAppliedTaskRegistrations,
				retrieveWorkstationOperation));
			operations.AddRange(GetDeleteAppliedTasksOperations(removedRoleCodes, retrieveWorkstationOperation));
			return operations;
		}

		/// <summary>
		/// Проверить допполя регистрации на равенство.
		/// </summary>
		/// <param name="currentRegistartion">Текущаяя регистрация прикладной задачи.</param>
		/// <param name="defaultRegistartion">Регистрация.</param>
		/// <returns>Результат проверки.</returns>
		private bool IsAdditionalPropertiesEquals(
			AppliedTaskRegistration currentRegistartion,
			AppliedTaskElement defaultRegistartion)
		{
			var currentRegistrationAllScalarProperties = currentRegistartion.AllScalarProperties;
			// Default values are compared as strings, so each default value is turned into a
			// string with ToString, and null stays null. A missing AdditionalProperties section
			// counts as an empty set.
			var defaultRegistartionsStringProperties = defaultRegistartion.AdditionalProperties == null ?
				new Dictionary<AppliedTaskRegistrationPropertyName, string>() :
				defaultRegistartion.AdditionalProperties.ToDictionary(x => x.Key, x => x.Value == null ? null : x.Value.ToString());

			// Property sets of different sizes can never be equal. Without this count check, a
			// current set that is a subset of the defaults would pass the Except test below.
			if (currentRegistrationAllScalarProperties.Count != defaultRegistartionsStringProperties.Count)
			{
				return false;
			}

			// The comparison pairs each key with its value, so a matching key with a different
			// value counts as a difference.
			var except = currentRegistrationAllScalarProperties.Except(defaultRegistartionsStringProperties);
			return !except.Any();
		}

		/// <summary>
		/// Проверить регистрацию на равенство.
		/// </summary>
		/// <param name="currentRegistartion">Текущаяя регистрация прикладной задачи.</param>
		/// <param name="defaultRegistartion">Регистрация.</param>
		/// <returns>Результат проверки.</returns>
		private bool IsRegistrationEquals(AppliedTaskRegistration currentRegistartion, AppliedTaskElement defaultRegistartion)
		{
			return currentRegistartion.PermissionLevel == defaultRegistartion.Value &&
				currentRegistartion.SpecialSymbol == defaultRegistartion.SpecialSymbol &&
				IsAdditionalPropertiesEquals(currentRegistartion, defaultRegistartion);
		}
	}
}
