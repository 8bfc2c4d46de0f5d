/*
 * Decides whether an applied task may be registered on a network node under the current license,
 * lists the tasks and nodes that qualify, and builds new registrations. CheckLicenseConstraints is
 * the shared license gate: the listing methods call it, and so does the pre-validation inside
 * CreateCore. CreateCore is behind all three creation paths. It validates, links the registration
 * to both the node and the task, sets the permission level, runs extra steps for some task codes,
 * and applies properties and tunnel counts. The three public creation methods differ only in the
 * existence check, the license flag and the final ResetDictionaryForRC call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.License.Sections;
using Lantevan.WinNcc.Contracts.Metadata;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Terminal;
using Lantevan.WinNcc.Edm.Properties;
using Lantevan.WinNcc.Exceptions;
using Unity;

namespace Lantevan.WinNcc.Edm
{
	/// <summary>
	/// Фабрика регистраций прикладной задачи
	/// </summary>
	public class AppliedTaskRegistrationFactory : BaseFactory
	{
		/// <summary>
		/// Permission level character '2'.
		/// </summary>
		public const char DefaulPermissionLevel = '2';
		/// <summary>
		/// Decides whether a license expiration date has passed; CheckLicenseConstraints consults
		/// it before any other rule.
		/// </summary>
		private readonly LicenseExpirationValidator licenseExpirationValidator;

		[InjectionConstructor]
		public AppliedTaskRegistrationFactory(IEntityRepository repository,
			ILicenseContainer licenseContainer, LicenseExpirationValidator licenseExpirationValidator)
			: base(repository, licenseContainer)
		{
			this.licenseExpirationValidator = licenseExpirationValidator;
		}

		/// <summary>
		/// Проверить сооствествие регистрации ограничениям лицензии.
		/// </summary>
		/// <param name="appliedTask">Прикладная задача.</param>
		public CheckResult CheckLicenseConstraints(AppliedTask appliedTask)
		{
			// The checks below run in a fixed order, and the first one that applies decides the
			// result, so expiry overrides every other rule.
			var checkResult = new CheckResult();
			var attributes = appliedTask.GetLicenseObjectAttributes();
			if (licenseExpirationValidator.IsLicenseExpired(attributes.ExpirationDate))
			{
				// Only IsExpired is set here, so callers can tell an expired license apart from an
				// exceeded installation count.
				checkResult.IsExpired = true;
				return checkResult;
			}

			// Task codes the license does not cover are always allowed.
			if (appliedTask.Code.IsNotLicensed(LicenseInfo))
			{
				checkResult.IsValid = true;
				return checkResult;
			}

			if (appliedTask.Code.IsIPSecClientToSite())
			{
				// IPSec client-to-site tasks ignore installation counts and need only a nonzero
				// session allowance in the license.
				checkResult.IsValid = LicenseInfo.AppTaskRegistrationAttributes.ClientSessionsInIpSecCount > 0;
				return checkResult;
			}

			if (appliedTask.Code.IsIPsecGatewayConnection())
			{
				checkResult.IsValid = LicenseInfo.AppTaskRegistrationAttributes.ServerConnectionsInIpSecCount > 0;
				return checkResult;
			}

			// For role-licensed tasks the limit is per task: for example, with MaxInstallations 5
			// and 4 existing registrations the check passes, but with 5 it falls through to the
			// last line and fails.
			var roleLicenseInfo = GetRoleLicenseInfo(appliedTask);
			if (roleLicenseInfo != null)
			{
				checkResult.MaxCount = roleLicenseInfo.MaxInstallations;

				int registrationInTaskCount = Repository.GetCountOfRegistrationInTask(appliedTask.Id);

				if (registrationInTaskCount < checkResult.MaxCount)
				{
					checkResult.IsValid = true;
					return checkResult;
				}
			}

			// Reached when there is no role license info or the count is used up; it passes only
			// for a default task without role license info.
			checkResult.IsValid = roleLicenseInfo == null && appliedTask.IsDefault();
			return checkResult;
		}

		/// <summary>
		/// Создать регистрацию прикладной задачи.
		/// </summary>
		/// <param name="networkNode">Сетевой узел, для регистрации задачи.</param>
		/// <param name="appliedTask">Регистрируемая задача.</param>
		/// <param name="permissionLevel">Разрешение на регистрацию задачи.</param>
		/// <param name="specialSymbol">Символ разрешения для метода описания.</param>
		/// <param name="additionalProperties">Список дополнительных свойств регистрации прикладной задачи.</param>
		/// <param name="checkLicenseConstraints">Необходимо ли учитывать ограничения лицензии.</param>
		public AppliedTaskRegistration Create(NetworkNode networkNode, AppliedTask appliedTask,
			char? permissionLevel = null, char? specialSymbol = null,
			IDictionary<AppliedTaskRegistrationPropertyName, BaseMetadata> additionalProperties = null,
			bool checkLicenseConstraints = true)
		{
			ValidateParameters(networkNode, appliedTask);
			// An existing registration found in the repository is returned as it is: no license or
			// rule checks run, and the arguments passed here are not applied to it.
			AppliedTaskRegistration appliedTaskRegistration = GetExistingRegistration(networkNode, appliedTask);
			if (appliedTaskRegistration != null)
			{
				return appliedTaskRegistration;
			}

			AppliedTaskRegistration created = CreateCore(networkNode, appliedTask, permissionLevel, specialSymbol,
				additionalProperties, checkLicenseConstraints);
			created.ResetDictionaryForRC(Repository);

			return created;
		}

		/// <summary>
		/// Создать регистрацию прикладной задачи.
		/// </summary>
		/// <param name="networkNode">Сетевой узел, для регистрации задачи.</param>
		/// <param name="appliedTask">Регистрируемая задача.</param>
		/// <param name="permissionLevel">Разрешение на регистрацию задачи.</param>
		/// <param name="specialSymbol">Символ разрешения для метода описания.</param>
		/// <param name="additionalProperties">Список дополнительных свойств регистрации прикладной задачи.</param>
		public AppliedTaskRegistration CreateWithoutExistanceCheck(NetworkNode networkNode, AppliedTask appliedTask,
			char? permissionLevel = null, char? specialSymbol = null,
			IDictionary<AppliedTaskRegistrationPropertyName, BaseMetadata> additionalProperties = null)
		{
			ValidateParameters(networkNode, appliedTask);

			// License constraints are always enforced on this path, and duplicates are still
			// rejected by the rule check in PreValidateAppliedTaskRegistration.
			AppliedTaskRegistration created = CreateCore(networkNode, appliedTask, permissionLevel, specialSymbol,
				additionalProperties, true);
			created.ResetDictionaryForRC(Repository);

			return created;
		}

		/// <summary>
		/// Получить допустимые прикладные задачи для шаблонного сетевого узла.
		/// </summary>
		/// <param name="templateNodeType">Тип шаблонного сетевого узла.</param>
		/// <param name="existingAppliedTaskNumbers">Номера прикладных задач, которые уже есть на сетевом узле.,</param>
		/// <param name="saveData">
		/// Если <c>true</c> - найтройки указанные в шаблоне, с которым мы регистрируем
		/// соответствующую прикладную задчу будут сохранены для регистрации.
		/// </param>
		public ICollection<AppliedTask> GetAdmissibleAppliedTasksFor(TemplateNodeType templateNodeType,
			IEnumerable<AppliedTaskNumber> existingAppliedTaskNumbers, bool saveData)
		{
			IEnumerable<AppliedTask> allAppliedTasks = Repository.GetAll<AppliedTask>();
			var admissibleAppliedTasks = new List<AppliedTask>();
			// Tasks whose code is already on the node are skipped before any check runs.
			foreach (AppliedTask appliedTask in allAppliedTasks.Where(t => !existingAppliedTaskNumbers.Contains(t.Code)))
			{
				// Because of the short-circuit, the template rule (and its saveData handling) is
				// evaluated only for tasks that pass the license check.
				if (CheckLicenseConstraints(appliedTask)
				    && appliedTask.Rule.IsSatisfiedForTemplate(templateNodeType, Repository, saveData,
				    	existingAppliedTaskNumbers))
				{
					admissibleAppliedTasks.Add(appliedTask);
				}
			}
			return admissibleAppliedTasks;
		}

		/// <summary>
		/// Получить подходящие прикладные задачи для сетевого узла.
		/// </summary>
		/// <param name="networkNode">Сетевой узел.</param>
		/// <returns>Подходящие прикладные задачи.</returns>
		public ICollection<AppliedTask> GetAppliedTaskList(NetworkNode networkNode)
		{
			IEnumerable<AppliedTask> allAppliedTasks = Repository.GetAll<AppliedTask>();
			var result = new List<AppliedTask>();
			foreach (AppliedTask appliedTask in allAppliedTasks)
			{
				// The cheap registration lookup comes first, so the rule and the license check run
				// only for tasks not yet on the node.
				if (!networkNode.IsAppliedTaskRegistered(appliedTask.Code) &&
					appliedTask.Rule.IsSatisfiedForNetworkNode(networkNode, Repository) &&
					CheckLicenseConstraints(appliedTask))
				{
					result.Add(appliedTask);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the ids of the given nodes whose rule admits the task, or an empty list if the
		/// task fails the license check; the license is checked only once, not per node.
		/// </summary>
		public ICollection<int> GetNetworkNodesByTask(AppliedTask task, IEnumerable<NetworkNode> networkNodes)
		{
			IList<int> networkNodeIds = new List<int>();
			if (CheckLicenseConstraints(task))
			{
				networkNodeIds =
					networkNodes.Where(node => task.Rule.IsSatisfiedForNetworkNode(node, Repository)).Select(i => i.Id).ToList();
			}
			return networkNodeIds;
		}

		/// <summary>
		/// Зарегистрировать задачу назаначения роли для сети
		/// (Отличается отсутствием назначения ролей и сетей)
		/// </summary>
		/// <param name="networkNode">Сетевой узел, для регистрации задачи.</param>
		/// <param name="appliedTask">Регистрируемая задача.</param>
		/// <param name="permissionLevel">Разрешение на регистрацию задачи.</param>
		/// <param name="specialSymbol">Символ разрешения для метода описания.</param>
		/// <param name="additionalProperties">Список дополнительных свойств регистрации прикладной задачи.</param>
		/// <param name="checkLicenseConstraints">Необходимо ли учитывать ограничения лицензии.</param>
		public AppliedTaskRegistration RegisterInRoleForNetworkCreation(NetworkNode networkNode, AppliedTask appliedTask,
			char? permissionLevel = null, char? specialSymbol = null,
			IDictionary<AppliedTaskRegistrationPropertyName, BaseMetadata> additionalProperties = null,
			bool checkLicenseConstraints = true)
		{
			ValidateParameters(networkNode, appliedTask);

			AppliedTaskRegistration created = CreateCore(networkNode, appliedTask, permissionLevel, specialSymbol,
				additionalProperties, checkLicenseConstraints);

			return created;
		}

		/// <summary>
		/// Applies a fixed tunnel count from the helper table to coordinator or endpoint nodes when
		/// the task code has an entry; otherwise TunnelsCount is left unchanged.
		/// </summary>
		private static void SetFixedTunnelsCount(NetworkNode networkNode, AppliedTask appliedTask)
		{
			var coordinator = networkNode as Coordinator;
			if (coordinator != null)
			{
				if (HwAppliedTaskRegistrationHelper.AppliedTaskNumberTunnelsCount.ContainsKey(appliedTask.Code))
				{
					coordinator.TunnelsCount = HwAppliedTaskRegistrationHelper.AppliedTaskNumberTunnelsCount[appliedTask.Code];
				}
			}

			var endpoint = networkNode as Endpoint;
			if (endpoint != null)
			{
				if (HwAppliedTaskRegistrationHelper.AppliedTaskNumberTunnelsCount.ContainsKey(appliedTask.Code))
				{
					endpoint.TunnelsCount = HwAppliedTaskRegistrationHelper.AppliedTaskNumberTunnelsCount[appliedTask.Code];
				}
			}
		}

		/// <summary>
		/// Rejects null arguments with the parameter name, before any repository access or member
		/// dereference.
		/// </summary>
		private static void ValidateParameters(NetworkNode networkNode, AppliedTask appliedTask)
		{
			if (networkNode == null)
			{
				throw new ArgumentNullException("networkNode", Resources.NetworkNodeIsNullExceptionMessage);
			}
			if (appliedTask == null)
			{
				throw new ArgumentNullException("appliedTask", Resources.AppliedTaskIsNullExceptionMessage);
			}
		}

		private AppliedTaskRegistration CreateCore(NetworkNode networkNode, AppliedTask appliedTask,
			char? permissionLevel, char? specialSymbol, IEnumerable<KeyValuePair<AppliedTaskRegistrationPropertyName, BaseMetadata>> additionalProperties,
			bool checkLicenseConstraints)
		{
			// All validation runs before the registration is built, so a license or rule failure
			// leaves the node and the task unchanged.
			PreValidateAppliedTaskRegistration(networkNode, appliedTask, checkLicenseConstraints);

			var appliedTaskRegistration = new AppliedTaskRegistration { Id = DefaultPrimaryKeyValue, NetworkNode = networkNode };
			// The registration is attached to both the node and the task, so each side sees it.
			appliedTaskRegistration.SetAppliedTask(appliedTask);
			networkNode.AddAppliedTaskRegistration(appliedTaskRegistration);
			appliedTask.AddRegistration(appliedTaskRegistration);
			SetPermissionLevel(networkNode, permissionLevel, specialSymbol, appliedTaskRegistration);

			if (appliedTask.Code == AppliedTaskNumber.PhysicalLink)
			{
				// Registering the physical link task also creates technical links to the NCC nodes
				// of the own network.
				RegisterNccTaskOnNode(networkNode, Repository, TechnicalLinkReasons.PhysicalLink);
			}
			if (appliedTask.Code == AppliedTaskNumber.TerminalLink)
			{
				networkNode.SetConfigSettings(TerminalWrapper.CreateNewWrapper());
			}

			// Additional properties are applied after the task-specific setup; a null dictionary
			// is passed through to SetAllProperties.
			appliedTaskRegistration.SetAllProperties(additionalProperties, Repository);

			SetFixedTunnelsCount(networkNode, appliedTask);

			return appliedTaskRegistration;
		}

		private AppliedTaskRegistration GetExistingRegistration(NetworkNode networkNode, AppliedTask appliedTask)
		{
			return Repository.GetAppliedTaskRegistration(networkNode.Id, appliedTask.Id);
		}

		private RoleLicenseInfo GetRoleLicenseInfo(AppliedTask appliedTask)
		{
			return LicenseInfo.ApplicationTaskRegistration.GetRoleLicenseInfo(appliedTask.Code,
				appliedTask.GetLicenseObjectAttributes());
		}

		private void PreValidateAppliedTaskRegistration(NetworkNode networkNode, AppliedTask appliedTask, bool checkLicenseConstraints)
		{
			// The license check is always computed, but it can only block registration when
			// checkLicenseConstraints is true and the node belongs to the own network.
			CheckResult licenseConstaintsResult = CheckLicenseConstraints(appliedTask);
			if (checkLicenseConstraints && !licenseConstaintsResult && networkNode.Network.IsOwnNetwork)
			{
				// An expired license gives its own message; any other failure is reported as the
				// task's installation limit, using MaxCount.
				if (licenseConstaintsResult.IsExpired)
				{
					throw new LicenseException(Resources.RoleExpired);
				}
				throw new LicenseException(string.Format(Resources.RegisteredNodesInTaskCountExceededLicense,
					appliedTask.Name, licenseConstaintsResult.MaxCount));
			}

			// This also rejects duplicates: a node that already has the task code registered
			// cannot get a second registration.
			if (!appliedTask.Rule.IsSatisfiedForNetworkNode(networkNode, Repository)
				|| networkNode.IsAppliedTaskRegistered(appliedTask.Code))
			{
				throw new AppliedTaskRuleException(string.Format(Resources.NetworkNodeCannotBeRegisteredInAppliedTask,
					networkNode.Name, appliedTask.Name));
			}
		}

		/// <summary>
		/// Произвести дополнительные действия при регистрации ТЗ.
		/// </summary>
		/// <param name="node">Регистрируемый узел.</param>
		/// <param name="repository">Репозиторий.</param>
		/// <param name="linkFlags">Флаги, свидетельствующие о том, какие записи нужно создать.</param>
		private void RegisterNccTaskOnNode(NetworkNode node, IEntityRepository repository,
			TechnicalLinkReasons linkFlags = TechnicalLinkReasons.None)
		{
			Network network = node.Network;
			if (network.IsOwnNetwork)
			{
				// The node itself is excluded so that it is never linked to itself if it also
				// holds the NCC task.
				foreach (NetworkNode neighbourNode in repository.GetNetworkNodesWithAppliedTaskCodeForOwnNetwork(AppliedTaskNumber.Ncc).Where(x => x.Id != node.Id))
				{
					node.CreateLinkWithNetworkNode(neighbourNode, repository, linkFlags);
				}
			}
			// The network is marked as modified even when it is not the own network and no links
			// were created.
			repository.SetObjectStateEntryAsModified(network);
		}

		private void SetPermissionLevel(NetworkNode networkNode, char? permissionLevel, char? specialSymbol,
			AppliedTaskRegistration taskRegistration)
		{
			taskRegistration.SetPermissionLevel(permissionLevel);
			// Level '3' in the own network requires a special symbol; for other levels, or for
			// foreign networks, specialSymbol is ignored.
			if (permissionLevel == '3' && networkNode.Network.IsOwnNetwork)
			{
				if (specialSymbol == null)
				{
					throw new BusinessRuleException(Resources.SpecialSymbolShouldBeSet);
				}
				taskRegistration.SpecialSymbol = specialSymbol;
			}
		}
	}
}
