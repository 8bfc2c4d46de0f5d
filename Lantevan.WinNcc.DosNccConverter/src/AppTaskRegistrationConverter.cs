/*
 * Converts applied-task registrations from the DOS-era import tables into the domain model. DoWork
 * first loads the set of tasks that take permission levels. It then reads every staged task row,
 * groups the rows by node address, preprocesses each group, and registers the tasks on the
 * matching network node, one transaction per node. Next it refreshes policy-manager license usage
 * and attaches subordinate nodes to the policy manager registration of the NCC node in their
 * network. Failures are reported through WriteMessage and logged, and conversion carries on; ids
 * of registrations written are collected for the base class before DeleteSkipped runs.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.ConfigSettings;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Metadata;
using Lantevan.WinNcc.Contracts.Terminal;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.DosNccConverter.DosRecords;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate.Utils;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Exceptions;
using System;
using System.Collections.Generic;
using System.Data;
using Stubs.SqlServer;
using System.Linq;
using System.Text;
using Lantevan.WinNcc.DosNccConverter.Properties;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.DosNccConverter
{
	/// <summary>
	/// Конвертер конфигурации оборудования.
	/// </summary>
	[TempExportConvertionDescription("AboutRolesOfNetworkNodes", "AboutRolesOfNetworkNodes")]
	internal sealed class AppTaskRegistrationConverter : BaseConverter
	{
		#region Private fields

		/// <summary>
		/// Permission characters as they arrive in the BankType column; GetPermission maps them
		/// onto a registration permission level.
		/// </summary>
		private const char MaximumPermissions = '2';
		private const char MinimumPermissions = '0';
		private const char PermissionsNotSet = 'B';
		private const char UsualPermissions = '1';
		/// <summary>
		/// Tasks whose registrations accept a permission level. It stays null until
		/// PreloadAllAppliedTasks runs, so that method must run before ReadAppliedTasks builds any
		/// record.
		/// </summary>
		private HashSet<AppliedTaskNumber> appliedTaskWithPermissions;
		/// <summary>
		/// Decimal task codes, compared against AppTaskRecord.AppliedTaskNumber. Records with these
		/// codes are dropped per node in FilterSkipTasks, after the per-node preprocessing has
		/// already seen them.
		/// </summary>
		private readonly List<int> appTaskSkipCodes = new List<int> { 2, 3, 6, 7, 10, 11, 20, 22, 25, 27, 31, 34, 35, 36, 38, 39, 40, 33, 42, 43, 58 };

		#endregion Private fields

		#region Public constructors

		public AppTaskRegistrationConverter(string winNccConnectionString, SqlConnection winNccConnection, ILicenseContainer licenseContainer, ILocalCache localCache)
			: base(winNccConnectionString, winNccConnection, licenseContainer, localCache)
		{
		}

		#endregion Public constructors

		#region BaseConverter overrides

		/// <summary>
		/// Order matters: task registrations come first, then license usage is refreshed, and only
		/// then are policy manager subordinates attached, since that step checks the license when
		/// no registration exists yet.
		/// </summary>
		public override void DoWork()
		{
			RegisterAppliedTasks();
			UpdatePolicyManagerLicenses();
			RegisterPolicyManagerNodes();

			DeleteSkipped<AppliedTaskRegistration>(ConverterObjectType.AppliedTaskRegistration);
		}

		#endregion BaseConverter overrides

		/// <summary>
		/// Uses the node's first ViPNetTerminal config setting parsed from its XML, or a fresh
		/// wrapper when the node has none, so existing terminal values not set later are kept.
		/// </summary>
		private static TerminalWrapper GetTerminalWrapper(NetworkNode node)
		{
			var configSetting = node.ConfigSettings.FirstOrDefault(
					i => i.ConfigSettingsType == ConfigSettingsType.ViPNetTerminal);

			var terminalWrapper = configSetting != null
								  ? TerminalWrapper.CreateFromXml(configSetting.Settings)
								  : TerminalWrapper.CreateNewWrapper();
			return terminalWrapper;
		}

		private void AddPolicyManagerNode(DosNetworkObjectAddress address)
		{
			// Each policy manager address gets its own transaction, so one failure is reported and
			// logged without stopping the remaining addresses. The early returns inside the core
			// method still reach Complete.
			try
			{
				using (var scope = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
				{
					AddPolicyManagerNodeCore(address);

					scope.Complete();
				}
			}
			catch (Exception e)
			{
				WriteMessage(MessageBuilder.ErrorMessage(
						ConverterOperationType.Create,
						ConverterMessageType.Error,
						ConverterObjectType.NetworkNode,
						null, ConverterObjectType.AppliedTaskRegistration,
						Resources.SUPB,
						e.Message));
				WinNccLogger.WriteError(e, "Converter");
			}
		}

		/// <summary>
		/// The manager is the node holding the NCC task in the address's network, and the dependent
		/// node is the one the address identifies. Nothing is done for foreign networks, for a
		/// missing manager node, or when a node would be subordinate to itself.
		/// </summary>
		private void AddPolicyManagerNodeCore(DosNetworkObjectAddress address)
		{
			var eventObj =
									new ObjectEventProxy(null, ((int)AppliedTaskNumber.PolicyManager).ToString("X4"),
														 DomainModel.AppliedTask);

			var repository = RepositoryFactory.CreateWithoutEvents();

			NetworkNode networkNode = repository.GetNodeWithNccTask(address.NetworkNumber);
			if (networkNode == null || !networkNode.Network.IsOwnNetwork)
			{
				return;
			}

			AppliedTask policyManagerTask = repository.GetPolicyManagerDefaultAppliedTask();
			if (policyManagerTask == null)
			{
				WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.Find, ConverterMessageType.Error, ConverterObjectType.AppliedTask,
														 $"'{(int)AppliedTaskNumber.PolicyManager:X4}'"));
				return;
			}

			ObjectEventProxy[] objectEventArgses = new[] { new ObjectEventProxy(networkNode.Name, networkNode.Id.ToString(), DomainModel.NetworkNode) };

			AppliedTaskRegistration policyManagerAppliedTaskRegistration =
					networkNode.AppliedTaskRegistrations.FirstOrDefault(reg => reg.AppliedTask.Id == policyManagerTask.Id);

			// With no existing registration, a new one is only created when the license allows the
			// policy manager; otherwise the address is skipped silently.
			if (policyManagerAppliedTaskRegistration == null && !LicenseContainer.LicenseInfo.HasPolicyManagerLicense())
			{
				return;
			}

			NetworkNode networkNodeDependent = GetNetworkNodeByIdentifier(address, repository);

			if (networkNodeDependent == null)
			{
				WriteMessage(MessageBuilder.ErrorMessage(
						ConverterOperationType.Find,
						ConverterMessageType.Warning,
						ConverterObjectType.NetworkNode,
						MessageBuilder.ObjectWithIdentifier(GetObjectIdentifier(address), address.RawValue),
						null,
						eventObj,
						objectEventArgses));
				return;
			}

			if (networkNodeDependent.Id == networkNode.Id)
			{
				return;
			}

			// A new registration is created with empty permission info, meaning both the level and
			// the special symbol are null.
			bool isNewRegistration = policyManagerAppliedTaskRegistration == null;
			if (isNewRegistration)
			{
				policyManagerAppliedTaskRegistration = RegisterAppliedTaskOrUpdatePermissions(new RegistrationPermissionInfo(), policyManagerTask, networkNode, repository);
			}

			policyManagerAppliedTaskRegistration.AddPolicyManagedNetworkNode(networkNodeDependent, repository);
			repository.Save();
			// Only newly created registrations are recorded as converted here; an existing one is
			// recorded by UpdatePolicyManagerLicenses.
			if (isNewRegistration)
			{
				AddConvertedNetworkObjectId(policyManagerAppliedTaskRegistration.Id);
			}
			WriteMessage(MessageBuilder.CustomMessage(
					ConverterOperationType.Create,
					ConverterMessageType.Successful,
					string.Format(
							Resources.NodeSuccessfullyRegisteredAsSubordinateNodeFor,
							networkNodeDependent.Name,
							networkNode.Name),
					eventObj,
					objectEventArgses));
		}

		/// <summary>
		/// The WinMail record is removed when the node has no BusinessMail record, because
		/// RegisterAppliedTaskOnNode registers WinMail as BusinessMail. The list passed in is
		/// modified in place and returned. SingleOrDefault expects at most one record per code and
		/// throws if a node has duplicates.
		/// </summary>
		private List<AppTaskRecord> ExcludeWinMailIfNoRegistrationInBusinessMail(List<AppTaskRecord> nodeTasks)
		{
			AppTaskRecord bmailTask = nodeTasks.SingleOrDefault(x => x.AppliedTaskNumber == (int)AppliedTaskNumber.WinMail);
			AppTaskRecord ncctask = nodeTasks.SingleOrDefault(x => x.AppliedTaskNumber == (int)AppliedTaskNumber.BusinessMail);
			if (bmailTask != null && ncctask == null)
			{
				nodeTasks.Remove(bmailTask);
			}
			return nodeTasks;
		}

		private List<AppTaskRecord> FilterSkipTasks(List<AppTaskRecord> tasks)
		{
			return tasks.Where(x => !TaskInSkipGroup(x)).ToList();
		}

		/// <summary>
		/// Returns empty permission info for tasks outside appliedTaskWithPermissions, even when a
		/// BankType is present.
		/// </summary>
		private RegistrationPermissionInfo GetAppliedTaskPermissionInfo(AppliedTaskNumber appliedTaskNumber, char? bankType)
		{
			if (!appliedTaskWithPermissions.Contains(appliedTaskNumber))
			{
				return GetPermission(bankType, false);
			}

			return GetPermission(bankType, true);
		}

		private string GetAppliedTaskRuleExceptionMesage(DosNetworkObjectAddress address, AppliedTaskNumber appliedTaskNumber)
		{
			return
					string.Format(Resources.NetworkNodeCannotBeRegisteredInAppliedTaskConvertationError,
								  GetObjectIdentifier(address.RawValue),
								  address.RawValue,
								  address.NetworkNumber,
								  AppliedTaskHelper.GetNameByCode(appliedTaskNumber),
								  ((int)appliedTaskNumber).ToString("X4"));
		}

		private NetworkNode GetNetworkNodeByIdentifier(DosNetworkObjectAddress address, IEntityRepository repository)
		{
			return repository.GetNetworkNodeByInnerNetworkId(address.NetworkNumber,
															 address.InnerNetworkIdentifier);
		}

		/// <summary>
		/// Worked examples: '0', '1' or '2' are kept as the level; 'B' becomes level '2'; any other
		/// character such as 'X' gives level '3' with SpecialSymbol 'X'. A null bankType, or a task
		/// without permissions, gives both fields null.
		/// </summary>
		private RegistrationPermissionInfo GetPermission(char? bankType, bool hasPermissions)
		{
			if (!bankType.HasValue || !hasPermissions)
			{
				return new RegistrationPermissionInfo();
			}

			char? permission;
			char? specialSymbol = null;

			switch (bankType.Value)
			{
				case MinimumPermissions:
				case UsualPermissions:
				case MaximumPermissions:
					permission = bankType.Value;
					break;

				case PermissionsNotSet:
					permission = MaximumPermissions;
					break;

				default:
					permission = '3';
					specialSymbol = bankType.Value;
					break;
			}

			var perm = new RegistrationPermissionInfo
			{
				PermissionLevel = permission,
				SpecialSymbol = specialSymbol
			};
			return perm;
		}

		/// <summary>
		/// Keys are the raw address text, and records keep their reading order within each node's
		/// list.
		/// </summary>
		private Dictionary<string, List<AppTaskRecord>> GroupTaskByNodeAddesses(List<AppTaskRecord> records)
		{
			var data = new Dictionary<string, List<AppTaskRecord>>();
			string key;
			foreach (var record in records)
			{
				key = record.NodeAddress.RawValue;
				if (!data.ContainsKey(key))
				{
					data.Add(key, new List<AppTaskRecord> { record });
				}
				else
				{
					data[key].Add(record);
				}
			}
			return data;
		}

		/// <summary>
		/// Evaluated after each registration on the node. Only the node's current registrations and
		/// its network are checked; the task number passed in plays no part.
		/// </summary>
		private bool IsCommunicationRoleCreatingRequired(NetworkNode node, AppliedTaskNumber appliedTaskNumber, IEntityRepository repository)
		{
			return node.Network.IsOwnNetwork &&
				   !node.IsAppliedTaskRegistered(AppliedTaskNumber.Communication) &&
				   (node.IsAppliedTaskRegistered(AppliedTaskNumber.IPLir) || node.IsAppliedTaskRegistered(AppliedTaskNumber.IPAddrServer));
		}

		private void ModifyAppliedTasks(Dictionary<string, List<AppTaskRecord>> nodesTasks)
		{
			// The keys are copied first because assigning dictionary values while enumerating Keys
			// would invalidate the enumerator.
			List<string> keys = new List<string>(nodesTasks.Keys);
			foreach (string key in keys)
			{
				nodesTasks[key] = PrepareTasksForNode(nodesTasks[key]);
			}
		}

		private void PreloadAllAppliedTasks()
		{
			using (var repository = RepositoryFactory.CreateWithoutEvents())
			{
				// All applied tasks are materialised before filtering, so GetPermissionLevels runs
				// in memory.
				var tasksWithPermissions = repository.Query<AppliedTask>().ToList()
													.Where(x => x.GetPermissionLevels().Any())
													.Select(x => x.Code)
													.ToList();

				appliedTaskWithPermissions = new HashSet<AppliedTaskNumber>(tasksWithPermissions);
				// WinMail is added by hand so its records get permission info, which carries over
				// when WinMail is registered as BusinessMail.
				appliedTaskWithPermissions.Add(AppliedTaskNumber.WinMail);
			}
		}

		private List<AppTaskRecord> PrepareTasksForNode(List<AppTaskRecord> nodeTasks)
		{
			// WinMail exclusion runs before the coordinator step, and both run before
			// FilterSkipTasks, so they see records that may later be skipped.
			List<AppTaskRecord> tasks = new List<AppTaskRecord>(ExcludeWinMailIfNoRegistrationInBusinessMail(nodeTasks));
			PrepareVpnCoorinatorPermissionsForTasks(tasks);
			//можно добавить любые другие методы препроцессинга для необходимой задачи
			return tasks;
		}

		/// <summary>
		/// When both IPLir and IPAddrServer are present, the coordinator record shares the IPLir
		/// permission object. This matters because ValidateTask drops IPLir on Coordinator and
		/// Endpoint nodes. An IPAddrServer without IPLir loses its permission entirely.
		/// </summary>
		private List<AppTaskRecord> PrepareVpnCoorinatorPermissionsForTasks(List<AppTaskRecord> nodeTasks)
		{
			var vpnClient = nodeTasks.SingleOrDefault(x => x.AppliedTaskNumber == (int)AppliedTaskNumber.IPLir);
			var coord = nodeTasks.SingleOrDefault(x => x.AppliedTaskNumber == (int)AppliedTaskNumber.IPAddrServer);
			var hasTwoTasks = vpnClient != null && coord != null;
			if (hasTwoTasks)
			{
				coord.Permission = vpnClient.Permission;
			}

			var hasOnlyOneTask = coord != null && vpnClient == null;
			if (hasOnlyOneTask)
			{
				coord.Permission = new RegistrationPermissionInfo();
			}

			return nodeTasks;
		}

		/// <summary>
		/// Rows come from the import stored procedure with a 600-second command timeout. On any
		/// exception the error is reported and the records read so far are returned, so the result
		/// can be partial or empty.
		/// </summary>
		private List<AppTaskRecord> ReadAppliedTasks()
		{
			var records = new List<AppTaskRecord>();
			try
			{
				using (var connection = OpenConnection())
				{
					using (var command = SqlHelper.CreateCommandWithSpecificTimeout(connection, 600))
					{
						command.CommandText = "EXEC [Import].[usp_GetAppliedTasksFromImport]";
						using (var reader = command.ExecuteReader())
						{
							int appIdOrdinal = reader.GetOrdinal("app_id"),
								nodeIdOrdinal = reader.GetOrdinal("node_id"),
								bankTypeOrdinal = reader.GetOrdinal("BankType"),
								param1Ordinal = reader.GetOrdinal("Param1"),
								param2Ordinal = reader.GetOrdinal("Param2");
							while (reader.Read())
							{
								var code = DosNccFieldParser.ConvertToInteger(reader.GetString(appIdOrdinal), true);
								string address = reader.GetString(nodeIdOrdinal);
								// Only the first character of BankType is kept; a DB null or an
								// empty string gives null.
								char? bankType = reader.IsDBNull(bankTypeOrdinal) || reader.GetString(bankTypeOrdinal).Length == 0
													 ? (char?)null
													 : reader.GetString(bankTypeOrdinal)[0];
								string param1 = reader.IsDBNull(param1Ordinal) ? null : reader.GetString(param1Ordinal);
								string param2 = reader.IsDBNull(param2Ordinal) ? null : reader.GetString(param2Ordinal);

								var str = new[] { param1, param2 };
								// Empty or null parameters are dropped and the order is kept. For
								// example, Param1 empty and Param2 "x" yields ["x"], so "x" sits
								// at index 0 and the two-parameter rules in
								// SetAdditionalParameters do not apply.
								List<string> parameters = str.Where(item => !string.IsNullOrEmpty(item)).ToList();

								var record = new AppTaskRecord
								{
									AppliedTaskNumber = code,
									NodeAddress = new DosNetworkObjectAddress(address),
									BankType = bankType,
									Parameters = parameters,
									Permission = GetAppliedTaskPermissionInfo((AppliedTaskNumber)code, bankType)
								};

								records.Add(record);
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.Parse, ConverterMessageType.Error,
														 ConverterObjectType.AppliedTask, null, errorMessage: e.Message));
			}
			return records;
		}

		/// <summary>
		/// Addresses come from ServerClient rows whose App_ID equals the policy manager code as
		/// four uppercase hex digits, passed as a parameter. Like ReadAppliedTasks, it returns
		/// partial results after a reported failure.
		/// </summary>
		private List<DosNetworkObjectAddress> ReadPolicyManagerRegistrationAddresses()
		{
			var records = new List<DosNetworkObjectAddress>();
			try
			{
				using (var connection = OpenConnection())
				{
					using (var command = SqlHelper.CreateCommandWithSpecificTimeout(connection, 600))
					{
						command.CommandText = "SELECT ID_CLNT FROM [Import].[ServerClient] WHERE App_ID=@AppliedTaskNumber";
						command.Parameters.AddWithValue("AppliedTaskNumber", string.Format("{0:X4}", (int)AppliedTaskNumber.PolicyManager));

						using (SqlDataReader reader = command.ExecuteReader())
						{
							int nodeIdOrdinal = reader.GetOrdinal("ID_CLNT");
							while (reader.Read())
							{
								string address = reader.GetString(nodeIdOrdinal);
								records.Add(new DosNetworkObjectAddress(address));
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				WriteMessage(MessageBuilder.ErrorMessage(
						ConverterOperationType.Parse,
						ConverterMessageType.Error,
						ConverterObjectType.AppliedTaskRegistration,
						Resources.SUPB,
						e.Message));
			}
			return records;
		}

		private void RegisterAppliedTask(AppTaskRecord record, NetworkNode node, IEntityRepository repository)
		{
			if (!ValidateTask(record, node))
			{
				return;
			}

			RegisterAppliedTaskOnNode(record, node, repository);

			// Adds a Communication registration when a VPN client or coordinator task now exists
			// on an own-network node without one. The two "true" parameters set AuthorRoutingOn
			// and MaximumBackupWayCost through the exactly-two-parameters rule in
			// SetAdditionalParameters.
			if (IsCommunicationRoleCreatingRequired(node, (AppliedTaskNumber)record.AppliedTaskNumber, repository))
			{
				RegisterAppliedTaskOnNode(
						new AppTaskRecord
						{
							AppliedTaskNumber = (int)AppliedTaskNumber.Communication,
							NodeAddress = record.NodeAddress,
							BankType = null,
							Parameters = new List<string> { "true", "true" },
							Permission = GetAppliedTaskPermissionInfo(AppliedTaskNumber.Communication, null)
						},
						node,
						repository);
			}
		}

		/// <summary>
		/// Errors are caught per task, so one failed registration does not stop the node's other
		/// tasks from running inside the same transaction.
		/// </summary>
		private void RegisterAppliedTaskOnNode(AppTaskRecord record, NetworkNode node, IEntityRepository repository)
		{
			var code = record.AppliedTaskNumber;
			var nodeAddress = record.NodeAddress;

			var appliedTaskNumber = (AppliedTaskNumber)code;

			// Policy manager records are ignored here because RegisterPolicyManagerNodes handles
			// them separately.
			if (appliedTaskNumber == AppliedTaskNumber.PolicyManager)
			{
				return;
			}
			if (appliedTaskNumber == AppliedTaskNumber.WinMail)
			{
				// Only the local number is remapped; record.AppliedTaskNumber stays WinMail. The
				// rule-exception text therefore shows BusinessMail, while the other error texts
				// show the original code.
				appliedTaskNumber = AppliedTaskNumber.BusinessMail;
			}

			try
			{
				RegisterAppliedTaskOnNodeCore(record, appliedTaskNumber, node, repository);
			}
			catch (AppliedTaskRuleException ex)
			{
				var message = GetAppliedTaskRuleExceptionMesage(nodeAddress, appliedTaskNumber);
				WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.Create, ConverterMessageType.Error, ConverterObjectType.NetworkNode,
														 null, errorMessage: message));
				WinNccLogger.WriteError(ex, "Converter");
			}
			catch (BusinessRuleException bre)
			{
				WriteMessage(
					MessageBuilder.ErrorMessage(
						ConverterOperationType.Create,
						ConverterMessageType.Error,
						ConverterObjectType.NetworkNode,
						MessageBuilder.ObjectWithIdentifier(GetObjectIdentifier(nodeAddress.RawValue),
															nodeAddress.RawValue)
						+ string.Format(Resources.NetworkNumberNumberOfRoles, nodeAddress.NetworkNumber, code.ToString("X4")),
						ConverterObjectType.AppliedTaskRegistration,
						null, errorMessage: bre.Message));
				WinNccLogger.WriteError(bre, "Converter");
			}
			catch (Exception ex)
			{
				WriteMessage(
					MessageBuilder.ErrorMessage(
						ConverterOperationType.Create,
						ConverterMessageType.Error,
						ConverterObjectType.NetworkNode,
						MessageBuilder.ObjectWithIdentifier(GetObjectIdentifier(nodeAddress.RawValue),
															nodeAddress.RawValue)
						+ string.Format(Resources.NetworkNumberNumberOfRoles, nodeAddress.NetworkNumber, code.ToString("X4")),
						ConverterObjectType.AppliedTaskRegistration,
						null, errorMessage: ex.Message));
				WinNccLogger.WriteError(ex, "Converter");
			}
		}

		/// <summary>
		/// Steps run in this order: look up the default task, create or update the registration,
		/// set extra properties, update terminal settings, save, then record the registration and
		/// network ids as converted. A missing default task is reported and nothing is written.
		/// </summary>
		private void RegisterAppliedTaskOnNodeCore(AppTaskRecord record, AppliedTaskNumber appliedTaskNumber, NetworkNode node, IEntityRepository repository)
		{
			var nodeAddress = record.NodeAddress;
			var code = record.AppliedTaskNumber;

			ObjectEventProxy[] objectEventArgses = new[] { new ObjectEventProxy(node.Name, nodeAddress.RawValue, DomainModel.NetworkNode) };

			var defaultAppTask = repository.GetDefaultAppliedTaskByCode(appliedTaskNumber);
			if (defaultAppTask == null)
			{
				WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.Find, ConverterMessageType.Error, ConverterObjectType.AppliedTask,
														 $"'{code:X4}'"));
				return;
			}

			AppliedTaskRegistration registration = RegisterAppliedTaskOrUpdatePermissions(record.Permission, defaultAppTask, node, repository);
			SetAdditionalParameters(record.BankType, registration, appliedTaskNumber, nodeAddress.RawValue, record.Parameters.ToArray(), repository);

			UpdateDefaultTerminalSettings(record, appliedTaskNumber, node);

			repository.Save();

			AddConvertedNetworkObjectId(registration.Id);
			AddConvertedNetworkId(node.Network.Id);

			var appEventProxy = new ObjectEventProxy(null, ((int)appliedTaskNumber).ToString("X4"), DomainModel.AppliedTask);
			WriteMessage(MessageBuilder.SuccessMessage(
				ConverterOperationType.Create,
				ConverterObjectType.NetworkNode,
				MessageBuilder.ObjectWithIdentifier(node.Name, nodeAddress.RawValue),
				ConverterObjectType.AppliedTaskRegistration,
				MessageBuilder.Quote(defaultAppTask.Name),
				appEventProxy,
				objectEventArgses));
		}

		/// <summary>
		/// An existing registration for the same AppliedTask id is updated in place, and its level
		/// and special symbol are overwritten even with nulls. Otherwise a repository-bound factory
		/// creates a new one.
		/// </summary>
		private AppliedTaskRegistration RegisterAppliedTaskOrUpdatePermissions(RegistrationPermissionInfo permission, AppliedTask appTask, NetworkNode node, IEntityRepository repository)
		{
			AppliedTaskRegistration registration = node.AppliedTaskRegistrations.FirstOrDefault(reg => reg.AppliedTask.Id == appTask.Id);

			if (registration == null)
			{
				var factory = CreateRepositoryDependentObject<AppliedTaskRegistrationFactory>(repository);
				registration = factory.Create(node, appTask, permission.PermissionLevel, permission.SpecialSymbol);
				return registration;
			}

			registration.SetPermissionLevel(permission.PermissionLevel);
			registration.SpecialSymbol = permission.SpecialSymbol;

			return registration;
		}

		private void RegisterAppliedTasks()
		{
			// Must come before ReadAppliedTasks, which uses appliedTaskWithPermissions for every
			// row.
			PreloadAllAppliedTasks();
			List<AppTaskRecord> records = ReadAppliedTasks();

			//Warn user
			WarnIfImportDoesnotContainNccTask(records);

			Dictionary<string, List<AppTaskRecord>> nodeTasks = GroupTaskByNodeAddesses(records);
			ModifyAppliedTasks(nodeTasks);

			foreach (var item in nodeTasks)
			{
				RegisterAppliedTasksOnNode(new DosNetworkObjectAddress(item.Key), item.Value);
			}
		}

		/// <summary>
		/// A node whose tasks are all in the skip group never opens a transaction. The first
		/// remaining record is used only to label validation messages. Leaving through the
		/// validation return, or through an exception, skips scope.Complete.
		/// </summary>
		private void RegisterAppliedTasksOnNode(DosNetworkObjectAddress address, List<AppTaskRecord> tasks)
		{
			try
			{
				List<AppTaskRecord> filteredTasks = FilterSkipTasks(tasks);
				if (!filteredTasks.Any())
				{
					return;
				}

				using (var scope = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
				{
					using (var repository = RepositoryFactory.CreateWithoutEvents())
					{
						NetworkNode networkNode = GetNetworkNodeByIdentifier(address, repository);
						if (!ValidateNetworkNode(networkNode, address, filteredTasks.First()))
						{
							return;
						}

						foreach (var it in filteredTasks)
						{
							RegisterAppliedTask(it, networkNode, repository);
						}
					}
					scope.Complete();
				}
			}
			catch (Exception e)
			{
				WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.Parse, ConverterMessageType.Error,
														 ConverterObjectType.AppliedTask, null, errorMessage: e.Message));
			}
		}

		private void RegisterPolicyManagerNodes()
		{
			var addresses = ReadPolicyManagerRegistrationAddresses();
			addresses.ForEach(this.AddPolicyManagerNode);
		}

        /// <summary>
        /// Only the first matching branch applies. BankType-driven properties require a BankType,
        /// and parameter-driven ones require enough parameters: at least two for proxy and
        /// switching tasks, exactly two for Communication.
        /// </summary>
        private void SetAdditionalParameters(
			char? bankType,
			AppliedTaskRegistration registration,
			AppliedTaskNumber taskNumber,
			string nodeId,
			string[] parametersFromAppParam,
			IEntityRepository repository)
		{
			if (new[]
					{
						AppliedTaskNumber.IPAddrServer,
						AppliedTaskNumber.SnapShotZone,
						AppliedTaskNumber.ThinClient,
						AppliedTaskNumber.CommonUsage,
						AppliedTaskNumber.AdministrationClient,		
						AppliedTaskNumber.OpenSubsystemsConnections,
						AppliedTaskNumber.ZoneAccess,
						AppliedTaskNumber.CryptoUtilsRemoteControl
					}.Contains(taskNumber) && bankType.HasValue)
			{
				// The ruleset is the BankType character itself as a one-character string.
				SetProperty(registration, AppliedTaskRegistrationPropertyName.Ruleset, (StringMetadata)bankType.ToString(), taskNumber, nodeId, repository);
			}
			else if (taskNumber == AppliedTaskNumber.ExpressSpeechCommunication && bankType.HasValue)
			{
				const AppliedTaskRegistrationPropertyName SpeechGateDiffServRule =
						AppliedTaskRegistrationPropertyName.SpeechGateDiffServRule;

				// The character is stored as its offset from '0'. For example '3' becomes "3" and
				// 'A' becomes "17".
				SetProperty(registration, SpeechGateDiffServRule, (StringMetadata)(bankType.Value - '0').ToString(), taskNumber, nodeId, repository);
			}
			else if (taskNumber == AppliedTaskNumber.StmpGate && bankType.HasValue)
			{
				SetProperty(registration, AppliedTaskRegistrationPropertyName.CryptChannelDiffServRule, (StringMetadata)(bankType.Value - '0').ToString(), taskNumber, nodeId,
							repository);
			}
			else if (taskNumber == AppliedTaskNumber.ProxyServices && parametersFromAppParam.Length >= 2)
			{
				SetProperty(registration, AppliedTaskRegistrationPropertyName.PrivateNetStartAddress, (StringMetadata)parametersFromAppParam[0], taskNumber, nodeId, repository);
				SetProperty(registration, AppliedTaskRegistrationPropertyName.PrivateNetEndAddress, (StringMetadata)parametersFromAppParam[1], taskNumber, nodeId, repository);
			}
			else if (taskNumber == AppliedTaskNumber.SwitchingOfSubsystems && parametersFromAppParam.Length >= 2)
			{
				SetProperty(registration, AppliedTaskRegistrationPropertyName.DiffServStartRange, (StringMetadata)parametersFromAppParam[0], taskNumber, nodeId, repository);
				SetProperty(registration, AppliedTaskRegistrationPropertyName.DiffServEndRange, (StringMetadata)parametersFromAppParam[1], taskNumber, nodeId, repository);
			}
			else if (taskNumber == AppliedTaskNumber.Communication && parametersFromAppParam.Length == 2)
			{
				SetProperty(registration, AppliedTaskRegistrationPropertyName.AuthorRoutingOn, (StringMetadata)parametersFromAppParam[0], taskNumber, nodeId, repository);
				SetProperty(registration, AppliedTaskRegistrationPropertyName.MaximumBackupWayCost, (StringMetadata)parametersFromAppParam[1], taskNumber, nodeId, repository);
			}
		}

		/// <summary>
		/// Only ArgumentException is turned into a warning, after which the registration keeps its
		/// other values. Any other exception reaches the handlers in RegisterAppliedTaskOnNode.
		/// </summary>
		private void SetProperty(
			AppliedTaskRegistration registration,
			AppliedTaskRegistrationPropertyName propertyName,
			BaseMetadata bankType,
			AppliedTaskNumber taskNumber,
			string nodeId,
			IEntityRepository repository)
		{
			try
			{
				registration.SetProperty(propertyName, (StringMetadata)bankType.ToString(), repository);
			}
			catch (ArgumentException e)
			{
				var errorMessage = string.Format(Resources.TaskIsRegisteredWithDefaultSettings, propertyName, taskNumber, e.Message);
				WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.Create, ConverterMessageType.Warning, ConverterObjectType.NetworkNode,
														 MessageBuilder.ObjectWithIdentifier(GetObjectIdentifier(nodeId), nodeId) + ".\n" +
														 errorMessage));
				WinNccLogger.WriteDebug(errorMessage, "Converter");
			}
		}

		/// <summary>
		/// Each flag is written explicitly, so an unset flag turns the option off ("off", or "user"
		/// for web access) instead of keeping the earlier value.
		/// </summary>
		private void SetTerminalParameters(TerminalWrapper terminalWrapper, TerminalSettings settings)
		{
			terminalWrapper.TerminalSettings.UseToken = settings.HasFlag(TerminalSettings.SmartCardRedirect) ? "on" : "off";
			terminalWrapper.TerminalSettings.UseUsb = settings.HasFlag(TerminalSettings.UsbRedirect) ? "on" : "off";
			terminalWrapper.TerminalSettings.AllowLocalPrinting = settings.HasFlag(TerminalSettings.PrinterRedirect) ? "on" : "off";
			terminalWrapper.TerminalSettings.AllowSound = settings.HasFlag(TerminalSettings.SoundRedirect) ? "on" : "off";
			terminalWrapper.TerminalSettings.AllowWebAccess = settings.HasFlag(TerminalSettings.WebAccessAdmin) ? "admin" : "user";
		}

		private bool TaskInSkipGroup(AppTaskRecord record)
		{
			return this.appTaskSkipCodes.Any(item => item == record.AppliedTaskNumber);
		}

		/// <summary>
		/// Applies only to VipNetTerminal with a BankType. The char is cast by its code point, not
		/// its digit value: '5' is 53 = 0x20+0x10+0x4+0x1, so smart card on, USB off, printing on,
		/// sound off, web access admin.
		/// </summary>
		private void UpdateDefaultTerminalSettings(AppTaskRecord record, AppliedTaskNumber appliedTaskNumber, NetworkNode node)
		{
			if (appliedTaskNumber != AppliedTaskNumber.VipNetTerminal || !record.BankType.HasValue)
			{
				return;
			}
			var terminalWrapper = GetTerminalWrapper(node);
			var settings = (TerminalSettings)record.BankType.Value;
			SetTerminalParameters(terminalWrapper, settings);
			// The updated wrapper must be written back to the node to change its config setting;
			// the save happens later in RegisterAppliedTaskOnNodeCore.
			node.SetConfigSettings(terminalWrapper);
		}

		/// <summary>
		/// Resolves the license container from the service locator and refreshes it before usage is
		/// updated. SingleOrDefault expects at most one policy manager registration and throws if
		/// there are more.
		/// </summary>
		private void UpdatePolicyManagerLicenses()
		{
			using (var scope = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
			{
				var repository = RepositoryFactory.CreateWithoutEvents();
				var licenseContainer = ServiceLocator.Current.Resolve<ILicenseContainer>();
				licenseContainer.Refresh();
				repository.UpdatePolicyManagerUsage(licenseContainer.LicenseInfo);
				AppliedTaskRegistration ruleSet = repository.GetAppliedTaskRegistrations(AppliedTaskNumber.PolicyManager).SingleOrDefault();
				if (ruleSet != null)
				{
					AddConvertedNetworkObjectId(ruleSet.Id);
				}
				repository.Save();
				scope.Complete();
			}
		}

		/// <summary>
		/// Returns false after a warning when the network number is unknown or the node fails
		/// ValidateNetworkNodeNotNull. A missing node that the local cache marks as off is skipped
		/// without any message.
		/// </summary>
		private bool ValidateNetworkNode(
			NetworkNode networkNode,
			DosNetworkObjectAddress address,
			AppTaskRecord record)
		{
			Network net = GetNetwork(address.NetworkNumber);
			if (net == null)
			{
				WriteMessage(
					MessageBuilder.ErrorMessage(
						ConverterOperationType.Create,
						ConverterMessageType.Warning,
						ConverterObjectType.NetworkNode,
						MessageBuilder.ObjectWithIdentifier(GetObjectIdentifier(address.RawValue),
															address.RawValue)
						+ string.Format(Resources.NetworkNumberNumberOfRoles, address.NetworkNumber, record.AppliedTaskNumber.ToString("X4")),
						ConverterObjectType.AppliedTaskRegistration,
						null, errorMessage: string.Format(Resources.ThereIsNetworkWithNumber, address.NetworkNumber)));
				return false;
			}

			if (networkNode == null && LocalCache.IsNetworkNodeOff(net.Number, address.RawValue))
			{
				return false;
			}

			string networkValidationMessage = ValidateNetworkNodeNotNull(networkNode, address.RawValue);

			if (!string.IsNullOrEmpty(networkValidationMessage))
			{
				WriteMessage(
					MessageBuilder.ErrorMessage(
						ConverterOperationType.Create,
						ConverterMessageType.Warning,
						ConverterObjectType.AppliedTaskRegistration,
						null, errorMessage: networkValidationMessage));
				return false;
			}
			return true;
		}

		private bool ValidateTask(AppTaskRecord record, NetworkNode node)
		{
			// Codes outside the enum are reported here rather than when read, since earlier steps
			// only cast the int.
			if (!Enum.IsDefined(typeof(AppliedTaskNumber), record.AppliedTaskNumber))
			{
				WriteMessage(new MessageEventArgs(ConverterOperationType.DosNccFetch, null, null, ConverterMessageType.Error,
												  string.Format(Resources.UnknownNumberOfRoles, record.AppliedTaskNumber.ToString("X4"))));
				return false;
			}

			if (node.IsType<Coordinator>() || node.IsType<Endpoint>())
			{
				//для координатора и вечного клиента не импортируем разрешение "Администратор сети"
				//т.к. оно они могут иметь только одно, и это разрешение определяется на основании регистрации других заданий
				//для ВК координатор регистрируется в другой ветке кода
				if (record.AppliedTaskNumber == (int)AppliedTaskNumber.IPLir)
				{
					return false;
				}
			}

			return true;
		}

		private void WarnIfImportDoesnotContainNccTask(List<AppTaskRecord> records)
		{
			if (!records.Any(x => x.IsNcc))
			{
				WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.Parse, ConverterMessageType.Information,
														 ConverterObjectType.AppliedTask,
														 null, errorMessage: Resources.NccRoleNotFound));
			}
		}

		/// <summary>
		/// One staged row. AppliedTaskNumber is kept as an int, so undefined codes survive until
		/// ValidateTask reports them.
		/// </summary>
		private sealed class AppTaskRecord
		{
			public int AppliedTaskNumber { get; set; }

			public char? BankType { get; set; }

			public bool IsNcc
			{
				get { return this.AppliedTaskNumber == (int)Contracts.AppliedTaskNumber.Ncc; }
			}

			public DosNetworkObjectAddress NodeAddress { get; set; }

			public List<string> Parameters { get; set; }

			public RegistrationPermissionInfo Permission { get; set; }

			public override string ToString()
			{
				return string.Format("{0} {1}", (Contracts.AppliedTaskNumber)this.AppliedTaskNumber, this.NodeAddress.RawValue);
			}
		}

		/// <summary>
		/// Both values null means the registration gets no permission level and no special symbol.
		/// </summary>
		private sealed class RegistrationPermissionInfo
		{
			public char? PermissionLevel { get; set; }

			public char? SpecialSymbol { get; set; }

			public override string ToString()
			{
				return string.Format("PermissionLevel: {0}, SpecialSymbol: {1}", this.PermissionLevel, this.SpecialSymbol);
			}
		}

		/// <summary>
		/// Bit flags read from the BankType character's code point in
		/// UpdateDefaultTerminalSettings.
		/// </summary>
		[Flags]
		private enum TerminalSettings
		{
			None = 0,
			SmartCardRedirect = 0x1,
			UsbRedirect = 0x2,
			PrinterRedirect = 0x4,
			SoundRedirect = 0x8,
			WebAccessAdmin = 0x10,
			CitrixAccessAdmin = 0x20
		}
	}
}
