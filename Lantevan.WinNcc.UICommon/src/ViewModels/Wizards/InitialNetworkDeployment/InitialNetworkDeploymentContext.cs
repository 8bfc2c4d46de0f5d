/*
 * Holds the shared state of the initial network deployment wizard: node quantity settings for
 * coordinators and workstations, plus per-role registration settings built from the license and
 * from applied tasks queried through the client service. A static constructor fills the default
 * role tables once. Each instance then builds the workstation and coordinator role lists from
 * those tables, reads the license validation info, and subscribes weakly to PropertyChanged on
 * every child settings object. A Quantity change recomputes all derived values. An IsActive change
 * on a role cascades to the Communication role of the same list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.License;
using Lantevan.WinNcc.Contracts.Metadata;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.ModelContracts;
using Lantevan.WinNcc.UICommon.ViewModels.Wizards.InitialNetworkDeployment;

using PropertiesRes = Lantevan.WinNcc.UICommon.Properties.Resources;
using QueryObject = Lantevan.WinNcc.Contracts.QueryObjects.QueryObject;

namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.InitialNetworkDeployment
{
	/// <summary>
	/// Класс, описывающий контекст мастера начального развертывания сети ViPNet.
	/// </summary>
	public class InitialNetworkDeploymentContext : IWeakEventListener
	{
		/// <summary>
		/// Лицензия своей сети, по которой выполняется развертывание.
		/// </summary>
		internal LicenseInfo LicenseInfo
		{
			// Reads through the DTO given to the constructor, which does not null-check it; a null
			// DTO makes construction fail as soon as the role lists read LicenseInfo.
			get { return licenseDto.LicenseInfo; }
		}

		/// <summary>
		/// Runs once before the type is first used, so the three static tables exist before any
		/// instance constructor enumerates them; every instance shares the same tables.
		/// </summary>
		static InitialNetworkDeploymentContext()
		{
			InitializeCoordinatorRoles();

			InitializeWorkstationRoles();

			InitializeAdditionalProperties();
		}

		private readonly LicenseDto licenseDto;

		private readonly IClientService clientService;

		/// <summary>
		/// Extra properties per applied task, keyed so far only by Communication; a role with an
		/// entry counts as available even without permission levels and gets these properties
		/// instead of a permission level.
		/// </summary>
		private static IDictionary<AppliedTaskNumber, IDictionary<AppliedTaskRegistrationPropertyName, BaseMetadata>> additionalProperties;

		/// <summary>
		/// Default roles per node kind, enumerated by the instance constructor to build the
		/// coordinator and workstation lists; the order of insertion matters for
		/// ValidateOnMasterRole.
		/// </summary>
		private static IDictionary<AppliedTaskNumber, InitialRoleSettings> defaultCoordinatorRoles;

		private static IDictionary<AppliedTaskNumber, InitialRoleSettings> defaultStationRoles;

		/// <summary>
		/// The user's raw choice; IsGenerateDictionaries reports it only while generation is
		/// allowed.
		/// </summary>
		private bool isGenerateDictionaries;

		/// <summary>
		/// Fetched once in the constructor and not refreshed, so every license check reflects the
		/// state when the context was created.
		/// </summary>
		private LicenseValidationInfo licenseValidationInfo;

		public InitialNetworkDeploymentContext(LicenseDto licenseDto, IClientService clientService)
		{
			if (clientService == null)
			{
				throw new ArgumentNullException("clientService");
			}

			this.clientService = clientService;

			// Node settings are built with the maximum object count, and coordinators with half of
			// it by integer division, so an odd maximum rounds down.
			NumberOfLicensesForUsers = NetworkObjectDto.MaxQuantityOfNetworkObjects;

			CoordinatorsDeploymentSettings = new CoordinatorsDeploymentSettings(NetworkObjectDto.MaxQuantityOfNetworkObjects / 2, this);

			WorkstationsDeploymentSettings = new WorkstationsDeploymentSettings(NetworkObjectDto.MaxQuantityOfNetworkObjects, this);

			LinkUsersOnLinkedNodes = true;

			WorkstationsLinkage = NewlyCreatedWorkstationsLinkage.LinkToCoordinator;

			// Must be assigned before the two Initialize...RegistrationSettings calls below,
			// because both read licenseDto.LicenseInfo.
			this.licenseDto = licenseDto;

			InitializeWorkstationTaskRegistrationSettings();

			InitializeCoordinatorTaskRegistrationSettings();

			InitializeLicenseValidationInfo();

			// Runs last because it walks both role collections built above; subscribing earlier
			// would miss every role.
			SubscribeToEvents();
		}

		/// <summary>
		/// True only when each list has at least one active role and the license is neither expired
		/// nor obsolete.
		/// </summary>
		public bool CanDictionariesBeGenerated
		{
			get
			{
				return IsRoleSelected() && IsLicenseValid();
			}
		}

		/// <summary>
		/// Checks run in a fixed order so license problems win over role selection: expired and
		/// obsolete together give the combined message, then each alone, then missing roles. An
		/// empty string means nothing blocks generation, which matches CanDictionariesBeGenerated.
		/// </summary>
		public string CanDictionariesBeGeneratedWarrning
		{
			get
			{
				if (licenseValidationInfo.IsLicenseExpired && licenseValidationInfo.IsLicenseVersionObsolete)
				{
					return PropertiesRes.YouCantCreateDictionariesLicenseNotValid;
				}

				if (licenseValidationInfo.IsLicenseExpired)
				{
					return PropertiesRes.YouCantCreateDictionariesLicenseExpired;
				}

				if (licenseValidationInfo.IsLicenseVersionObsolete)
				{
					return PropertiesRes.YouCantCreateDictionariesLicenseVersionObsolete;
				}

				if (!IsRoleSelected())
				{
					return PropertiesRes.YouCantCreateDictionariesOutOfRolsOnClientsOrCoordinators;
				}

				return string.Empty;
			}
		}

		public ICollection<AppliedTaskRegistrationDeploymentSettings> CoordinatorTaskRegistrationDeploymentSettings
		{
			get; private set;
		}

		public INetworkNodesDeploymentSettings CoordinatorsDeploymentSettings
		{
			get; private set;
		}

		public bool IsGenerateDictionaries
		{
			get
			{
				// A stored true reads as false while generation is blocked and turns true again
				// once roles and license allow it, without the setter being called.
				return CanDictionariesBeGenerated && isGenerateDictionaries;
			}

			set { isGenerateDictionaries = value; }
		}

		public bool LinkUsersOnLinkedNodes
		{
			get; set;
		}

		public int NumberOfLicensesForUsers
		{
			get; private set;
		}

		public int UsersQuantity
		{
			get
			{
				// The cast holds because the constructor creates a WorkstationsDeploymentSettings
				// and the setter is private; workstations contribute TotalQuantity, not Quantity.
				// For example, a workstation TotalQuantity of 10 plus 2 coordinators gives 12.
				return ((WorkstationsDeploymentSettings)WorkstationsDeploymentSettings).TotalQuantity + CoordinatorsDeploymentSettings.Quantity;
			}
		}

		public ICollection<AppliedTaskRegistrationDeploymentSettings> WorkstationTaskRegistrationDeploymentSettings
		{
			get; private set;
		}

		public INetworkNodesDeploymentSettings WorkstationsDeploymentSettings
		{
			get; private set;
		}

		public NewlyCreatedWorkstationsLinkage WorkstationsLinkage
		{
			get; set;
		}

		public bool IsAppliedTaskAvailable(AppliedTaskNumber taskCode, bool isWorkstationSettings)
		{
			bool result = false;

			// A task filtered out during initialization is missing from the list and yields false,
			// the same as an inactive one.
			var items = isWorkstationSettings ? WorkstationTaskRegistrationDeploymentSettings : CoordinatorTaskRegistrationDeploymentSettings;

			var taskRegistration = items.FirstOrDefault(item => item.TaskCode == taskCode);

			if (taskRegistration != null)
			{
				result = taskRegistration.IsActive;
			}

			return result;
		}

		/// <summary>
		/// Forwards only property changes but returns true for every event, so the weak event
		/// manager treats each delivery as handled.
		/// </summary>
		public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			if (e is PropertyChangedEventArgs)
			{
				OnChildPropertyChanged(sender, (PropertyChangedEventArgs)e);
			}

			return true;
		}


		protected virtual void OnChildPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			// Quantity can come from either node settings object; every settings object is
			// refreshed, not just the sender.
			if (propertyChangedEventArgs.PropertyName == "Quantity")
			{
				UpdateAllComputedValues();
			}
			if (propertyChangedEventArgs.PropertyName == "IsActive")
			{
				// Only role settings are expected to raise IsActive here; the cast assumes the
				// sender is an AppliedTaskRegistrationDeploymentSettings.
				var taskRegistrationSettings = (AppliedTaskRegistrationDeploymentSettings)sender;

				var collection = GetCollectionOfSettingsByItem(taskRegistrationSettings);

				// Looks the role up again by TaskCode in its own list, so only the matching entry
				// of that list is refreshed.
				var item = collection.FirstOrDefault(i => i.TaskCode == taskRegistrationSettings.TaskCode);

				if (item != null)
				{
					item.UpdateComputedValues();
				}

				// Each call acts only when the sender was just deactivated and matches the given
				// task. Turning off IPLir clears workstation Communication, and turning off
				// IPAddrServer clears coordinator Communication.
				DisableDependentAppliedTask(taskRegistrationSettings, WorkstationTaskRegistrationDeploymentSettings, AppliedTaskNumber.IPLir, AppliedTaskNumber.Communication);

				DisableDependentAppliedTask(taskRegistrationSettings, CoordinatorTaskRegistrationDeploymentSettings, AppliedTaskNumber.IPAddrServer, AppliedTaskNumber.Communication);

				// After the cascade above, the Communication role of the same list becomes
				// available again when either role is turned on, and unavailable when it is turned
				// off.
				if (taskRegistrationSettings.TaskCode == AppliedTaskNumber.IPLir || taskRegistrationSettings.TaskCode == AppliedTaskNumber.IPAddrServer)
				{
					UpdateCommunicationRoleSettings(taskRegistrationSettings);
				}
			}
		}

		/// <summary>
		/// Производит настройку признака IsGenerateDictionaries выбранных ролей.
		/// </summary>
		/// <param name="taskRegistrationSettings">Настройки контекста мастера начального развертывания.</param>
		/// <param name="taskRegistrationDeploymentSettings">Коллекция настроек сущностей FK связанных с AppliedTask.</param>
		/// <param name="appliedTask">Прикладная задача.</param>
		/// <param name="dependentAppliedTask">Зависимая прикладная задача.</param>
		private void DisableDependentAppliedTask(AppliedTaskRegistrationDeploymentSettings taskRegistrationSettings, IEnumerable<AppliedTaskRegistrationDeploymentSettings> taskRegistrationDeploymentSettings, AppliedTaskNumber appliedTask, AppliedTaskNumber dependentAppliedTask)
		{
			// Returns early for null, for an activation or for any other task, so activating a
			// role never activates its dependent.
			if (taskRegistrationSettings == null || taskRegistrationSettings.IsActive || taskRegistrationSettings.TaskCode != appliedTask)
			{
				return;
			}

			var communicationServiceSettings = taskRegistrationDeploymentSettings.FirstOrDefault(x => x.TaskCode == dependentAppliedTask);

			// Nothing happens when the dependent task was filtered out of this list or is already
			// inactive.
			if (communicationServiceSettings != null && communicationServiceSettings.IsActive)
			{
				communicationServiceSettings.IsActive = false;
			}
		}

		/// <summary>
		/// Получает объект AppliedTaskDto.
		/// </summary>
		/// <returns>Запрашиваемый объект AppliedTaskDto.</returns>
		private AppliedTaskDto GetAppliedTask(AppliedTaskNumber taskCode)
		{
			// Queries AppliedTask entities by Code. First throws InvalidOperationException when
			// none match, which aborts construction of the context.
			var query = new QueryObject(DomainModel.AppliedTask);
			query.Filters.AddProperty("Code", taskCode);

			var appliedTasks = clientService.GetEntityObjectsByQuery(query).Cast<AppliedTaskDto>();

			var appliedTask = appliedTasks.First();

			return appliedTask;
		}

		private static void InitializeAdditionalProperties()
		{
			additionalProperties = new Dictionary<AppliedTaskNumber, IDictionary<AppliedTaskRegistrationPropertyName, BaseMetadata>>();

			// Communication gets two string properties, each with the value "true".
			additionalProperties.Add(AppliedTaskNumber.Communication, new Dictionary<AppliedTaskRegistrationPropertyName, BaseMetadata>
			{
				{ AppliedTaskRegistrationPropertyName.CryptoServiceRole, new StringMetadata { Value = "true" } },
				{ AppliedTaskRegistrationPropertyName.SafeDiskServerRole, new StringMetadata { Value = "true" } }
			});
		}

		/// <summary>
		/// Метод инициализации ролей для координаторов
		/// </summary>
		private static void InitializeCoordinatorRoles()
		{
			defaultCoordinatorRoles = new Dictionary<AppliedTaskNumber, InitialRoleSettings>();

			// IPAddrServer is inserted before Communication so that ValidateOnMasterRole already
			// finds it in the list when the loop reaches Communication.
			defaultCoordinatorRoles.Add(AppliedTaskNumber.IPAddrServer, new InitialRoleSettings(PropertiesRes.VNPServer, true, null));
			defaultCoordinatorRoles.Add(AppliedTaskNumber.Communication, new InitialRoleSettings(PropertiesRes.CommunicationDescription, true, '2'));
			defaultCoordinatorRoles.Add(AppliedTaskNumber.CryptoService, new InitialRoleSettings("_CryptoService", false, '2'));
			defaultCoordinatorRoles.Add(AppliedTaskNumber.SafeDisk, new InitialRoleSettings("_SafeDisk", false, '2'));
			defaultCoordinatorRoles.Add(AppliedTaskNumber.SafeDiskReadOnlyServer, new InitialRoleSettings(AppliedTaskHelper.GetNameByCode(AppliedTaskNumber.SafeDiskReadOnlyServer), false, '2'));
		}

		/// <summary>
		/// Метод инициализации ролей для рабочих станций.
		/// </summary>
		private static void InitializeWorkstationRoles()
		{
			defaultStationRoles = new Dictionary<AppliedTaskNumber, InitialRoleSettings>();

			// IPLir is inserted before Communication so that ValidateOnMasterRole already finds it
			// in the list when the loop reaches Communication.
			defaultStationRoles.Add(AppliedTaskNumber.IPLir, new InitialRoleSettings(PropertiesRes.VPNClient, true, '2'));
			defaultStationRoles.Add(AppliedTaskNumber.Communication, new InitialRoleSettings(PropertiesRes.CommunicationDescription, true, '2'));
			defaultStationRoles.Add(AppliedTaskNumber.BusinessMail, new InitialRoleSettings(PropertiesRes.BusinessMail, true, '2'));
			defaultStationRoles.Add(AppliedTaskNumber.Dispatcher, new InitialRoleSettings(PropertiesRes.Dispatcher, false, '2'));
			defaultStationRoles.Add(AppliedTaskNumber.CryptoService, new InitialRoleSettings("_CryptoService", false, '2'));
			defaultStationRoles.Add(AppliedTaskNumber.SafeDisk, new InitialRoleSettings("_SafeDisk", false, '2'));
			defaultStationRoles.Add(AppliedTaskNumber.SafeDiskReadOnlyServer, new InitialRoleSettings(AppliedTaskHelper.GetNameByCode(AppliedTaskNumber.SafeDiskReadOnlyServer), false, '2'));
		}

		private ICollection<AppliedTaskRegistrationDeploymentSettings> GetCollectionOfSettingsByItem(AppliedTaskRegistrationDeploymentSettings taskRegistrationSettings)
		{
			// AreSettingsForWorkstations is the flag the Initialize methods pass (true for
			// workstations, false for coordinators), so each setting maps back to the list that
			// holds it.
			var collection = taskRegistrationSettings.AreSettingsForWorkstations ? WorkstationTaskRegistrationDeploymentSettings : CoordinatorTaskRegistrationDeploymentSettings;

			return collection;
		}

		private void InitializeCoordinatorTaskRegistrationSettings()
		{
			CoordinatorTaskRegistrationDeploymentSettings = new List<AppliedTaskRegistrationDeploymentSettings>();

			foreach (var keyValuePair in defaultCoordinatorRoles)
			{
				int numberOfAvailableLicenses = 0;

				// TryGetValue leaves 0 when the license has no entry for this task.
				licenseDto.LicenseInfo.ApplicationTaskRegistration.TryGetValue(keyValuePair.Key, out numberOfAvailableLicenses);

				// роль доступна, если есть доступные лицензии или если мастер на 2 координатора, а в лицензии только на 1
				bool availible = numberOfAvailableLicenses > 0 || !keyValuePair.Key.IsLicensed(licenseDto.LicenseInfo);

				if (!availible)
				{
					continue;
				}

				// Drops Communication when neither IPLir nor IPAddrServer was kept earlier in this
				// loop.
				if (!ValidateOnMasterRole(keyValuePair.Key, CoordinatorTaskRegistrationDeploymentSettings))
				{
					continue;
				}

				// One service query per role that passed the license and Communication checks.
				var appliedTask = GetAppliedTask(keyValuePair.Key);

				// для ролей у которых нет КСЗ мастер будет задавать доп. свойства
				// поэтому, не считать количество КСЗ = 0 недоступным
				availible = appliedTask.PermissionLevels.Count > 0 || additionalProperties.ContainsKey(keyValuePair.Key);

				// The availability passed here comes from permission levels or additional
				// properties, not from license counts; false marks coordinator settings.
				var taskRegistrationSettings = new AppliedTaskRegistrationDeploymentSettings(availible, numberOfAvailableLicenses, false, keyValuePair.Key, appliedTask.Id, this, keyValuePair.Value);

				if (additionalProperties.ContainsKey(keyValuePair.Key))
				{
					// These roles carry no permission level, and every such setting receives the
					// same static dictionary instance.
					taskRegistrationSettings.PermissionLevel = null;
					taskRegistrationSettings.AdditionalProperties = additionalProperties[keyValuePair.Key];
				}

				CoordinatorTaskRegistrationDeploymentSettings.Add(taskRegistrationSettings);
			}
		}

		private void InitializeWorkstationTaskRegistrationSettings()
		{
			WorkstationTaskRegistrationDeploymentSettings = new List<AppliedTaskRegistrationDeploymentSettings>();
			foreach (var keyValuePair in defaultStationRoles)
			{
				int numberOfAvailableLicenses = 0;

				// TryGetValue leaves 0 when the license has no entry for this task.
				licenseDto.LicenseInfo.ApplicationTaskRegistration.TryGetValue(keyValuePair.Key, out numberOfAvailableLicenses);

				// роль доступна, если есть доступные лицензии или если мастер на 2 координатора, а в лицензии только на 1
				bool availible = numberOfAvailableLicenses > 0 || !keyValuePair.Key.IsLicensed(licenseDto.LicenseInfo);

				if (!availible)
				{
					continue;
				}

				// Drops Communication when IPLir was not kept earlier in this loop.
				if (!ValidateOnMasterRole(keyValuePair.Key, WorkstationTaskRegistrationDeploymentSettings))
				{
					continue;
				}

				var appliedTask = GetAppliedTask(keyValuePair.Key);

				// для ролей у которых нет КСЗ мастер будет задавать доп. свойства
				// поэтому, не считать количество КСЗ = 0 недоступным
				availible = appliedTask.PermissionLevels.Count > 0 || additionalProperties.ContainsKey(keyValuePair.Key);

				// Same construction as for coordinators, with true marking workstation settings.
				var taskRegistrationSettings = new AppliedTaskRegistrationDeploymentSettings(availible, numberOfAvailableLicenses, true, keyValuePair.Key, appliedTask.Id, this, keyValuePair.Value);

				if (additionalProperties.ContainsKey(keyValuePair.Key))
				{
					taskRegistrationSettings.PermissionLevel = null;
					taskRegistrationSettings.AdditionalProperties = additionalProperties[keyValuePair.Key];
				}

				WorkstationTaskRegistrationDeploymentSettings.Add(taskRegistrationSettings);
			}
		}

		/// <summary>
		/// Подписка на события.
		/// </summary>
		private void SubscribeToEvents()
		{
			// An empty property name subscribes to changes of every property. Through the weak
			// manager, the children's events do not keep this context alive.
			PropertyChangedEventManager.AddListener(CoordinatorsDeploymentSettings, this, string.Empty);

			PropertyChangedEventManager.AddListener(WorkstationsDeploymentSettings, this, string.Empty);

			foreach (var item in CoordinatorTaskRegistrationDeploymentSettings)
			{
				PropertyChangedEventManager.AddListener(item, this, string.Empty);
			}

			foreach (var item in WorkstationTaskRegistrationDeploymentSettings)
			{
				PropertyChangedEventManager.AddListener(item, this, string.Empty);
			}
		}

		/// <summary>
		/// Обновление вычисляемых параметров.
		/// </summary>
		private void UpdateAllComputedValues()
		{
			// Node settings are refreshed first, then every role in both lists.
			CoordinatorsDeploymentSettings.UpdateComputedValues();

			WorkstationsDeploymentSettings.UpdateComputedValues();

			foreach (var item in CoordinatorTaskRegistrationDeploymentSettings)
			{
				item.UpdateComputedValues();
			}

			foreach (var item in WorkstationTaskRegistrationDeploymentSettings)
			{
				item.UpdateComputedValues();
			}
		}

		/// <summary>
		/// Обновление настроек роли "Связь" при добавлении ролей VipNetClient или например VipNetServer.<br/>
		/// Если роль добавлена, нужно добавить и роль "Связь".
		/// </summary>
		/// <param name="taskRegistrationSettings">Редактируемая настройка роли.</param>
		private void UpdateCommunicationRoleSettings(AppliedTaskRegistrationDeploymentSettings taskRegistrationSettings)
		{
			var collection = GetCollectionOfSettingsByItem(taskRegistrationSettings);

			var item = collection.FirstOrDefault(settings => settings.TaskCode == AppliedTaskNumber.Communication);

			if (item != null)
			{
				// IsAvailible follows IsActive of the client or server role; when that role is
				// turned off, DisableDependentAppliedTask has already cleared Communication's
				// IsActive just before.
				item.IsAvailible = taskRegistrationSettings.IsActive;
			}
		}

		/// <summary>
		/// Проверяет, что роль является допустимой ролью на головном сервере.<br/>
		/// Если роль содержится в настройках AppliedTaskRegistrationDeploymentSettings, она является допустимой.
		/// </summary>
		/// <param name="appliedTaskNumber">Проверяемая роль.</param>
		/// <param name="existingSettings">Существующие настройки.</param>
		/// <returns>true, если полученная роль является допустимой.</returns>
		private bool ValidateOnMasterRole(AppliedTaskNumber appliedTaskNumber, IEnumerable<AppliedTaskRegistrationDeploymentSettings> existingSettings)
		{
			// Communication is the only task that can be rejected; every other task passes.
			if (appliedTaskNumber == AppliedTaskNumber.Communication && !existingSettings.Any(settingsEntry => settingsEntry.TaskCode == AppliedTaskNumber.IPLir || settingsEntry.TaskCode == AppliedTaskNumber.IPAddrServer))
			{
				return false;
			}

			return true;
		}

		private void InitializeLicenseValidationInfo()
		{
			// A single service call whose result every later license check reuses.
			licenseValidationInfo = clientService.GetLicenseValidationInfo();
		}

		private bool IsRoleSelected()
		{
			// Both lists need an active role, so an empty list in either gives false.
			return WorkstationTaskRegistrationDeploymentSettings.Any(roleRegistration => roleRegistration.IsActive)
				&& CoordinatorTaskRegistrationDeploymentSettings.Any(roleRegistration => roleRegistration.IsActive);
		}

		private bool IsLicenseValid()
		{
			return !licenseValidationInfo.IsLicenseExpired && !licenseValidationInfo.IsLicenseVersionObsolete;
		}
	}
}
