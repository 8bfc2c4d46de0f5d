/*
 * Decides whether the applied task whose code a subclass passes to the constructor may be
 * registered on a network node or a node template. Subclasses configure the decision only by
 * overriding the protected properties: node type, required and granting groups, required and
 * forbidden tasks, and the all-sufficient flags. The two public methods run a fixed sequence of
 * private checks over these properties and return at the first decisive result. Group membership
 * comes from the repository, and the rules for the other registered tasks come from
 * AppliedTaskRuleFactory, so rules judge each other through their all-sufficient flags. A static
 * whitelist for each template type is shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Edm.AppliedTaskRules
{
    public abstract class AppliedTaskRule
    {
        /// <summary>
        /// Whitelist of task codes for each template type, filled once by the static constructor
        /// and read only by IsRoleCorrectForTemplate.
        /// </summary>
        private static readonly IDictionary<TemplateNodeType, IEnumerable<AppliedTaskNumber>> allowedAppliedTasksForTemplate
            = new Dictionary<TemplateNodeType, IEnumerable<AppliedTaskNumber>>();

        /// <summary>
        /// Task number this rule judges; it is matched against the template whitelist and, for an
        /// all-sufficient rule, tested for membership in the other tasks' granting groups.
        /// </summary>
        private readonly AppliedTaskNumber code;

        static AppliedTaskRule()
        {
            // The Any template accepts only TrustedProgramsGroupExtension, which is also listed
            // for the Coordinator, Workstation and Endpoint templates.
            allowedAppliedTasksForTemplate[TemplateNodeType.Any] 
                = new List<AppliedTaskNumber>() { AppliedTaskNumber.TrustedProgramsGroupExtension };

            allowedAppliedTasksForTemplate[TemplateNodeType.Coordinator] = new List<AppliedTaskNumber>
                {
                    AppliedTaskNumber.ControlIntrusionAndComponentIntegrity, AppliedTaskNumber.LicensingExtension,
                    AppliedTaskNumber.AccessControl, AppliedTaskNumber.EndpointsConfigExtension, AppliedTaskNumber.DevicesControl,
                    AppliedTaskNumber.NetworkControl, AppliedTaskNumber.UsbComponentManagement,
                    AppliedTaskNumber.SystemActivationDeactivation, AppliedTaskNumber.UsbComponentRegistration,
                    AppliedTaskNumber.LocalMacStatusManagement, AppliedTaskNumber.ProtectionComponentsMonitoring,
                    AppliedTaskNumber.EndpointsConfigurationManagement, AppliedTaskNumber.LocalNetworkRegistration,
                    AppliedTaskNumber.ApplicationsInspection, AppliedTaskNumber.SystemNetworkTableSynchronizationSetting,
                    AppliedTaskNumber.ConfigurationAndProtectionComponentsIntegrityManagement,
                    AppliedTaskNumber.IdentificationSystemComponent, AppliedTaskNumber.CertificateRequest,
                    AppliedTaskNumber.CertificatesList, AppliedTaskNumber.SystemAndComponentStatusMonitoring,
                    AppliedTaskNumber.SystemPropertyManagement, AppliedTaskNumber.ModificationConfigurationFile,
                    AppliedTaskNumber.IdentificationDevice, AppliedTaskNumber.DeviceTypeRegistration,
                    AppliedTaskNumber.StationEntryExtension, AppliedTaskNumber.IsolationAlarms,
                    AppliedTaskNumber.ApplicationProgramEventListExtension, AppliedTaskNumber.ProgramAccessPermissionsExtension,
                    AppliedTaskNumber.ApplicationProgramsRunningControl, AppliedTaskNumber.TrustedProgramsGroupExtension,
                    AppliedTaskNumber.CalculationDigestsTrustedApplicationPrograms, AppliedTaskNumber.InterpretedProgramsGroupsManagement,
                    AppliedTaskNumber.NormalIntegrityCheck, AppliedTaskNumber.DigestsTrustedProgramsGroupsManagement,
                    AppliedTaskNumber.SynchronizationEndpointDataWithCoordinator, AppliedTaskNumber.PubKeyDTPkiSign,
                    AppliedTaskNumber.PubKeyDTPkiCrypt, AppliedTaskNumber.WlxEventExtension, AppliedTaskNumber.DtpkiEventRestriction,
                    AppliedTaskNumber.CascadeNetwork, AppliedTaskNumber.ModuleNetworkControl,
                    AppliedTaskNumber.ModuleProgramAccessPermissionsExtension,
                    AppliedTaskNumber.Suid100, AppliedTaskNumber.Suiid102,
                    AppliedTaskNumber.Suiid103, AppliedTaskNumber.Suid108, AppliedTaskNumber.Suid109, AppliedTaskNumber.Suid110,
                    AppliedTaskNumber.Suid111, AppliedTaskNumber.Suid112, AppliedTaskNumber.Suid113, AppliedTaskNumber.Suid120,
                    AppliedTaskNumber.Suid121, AppliedTaskNumber.Suid140, AppliedTaskNumber.Suid142, AppliedTaskNumber.Suid141,
                    AppliedTaskNumber.Suid143, AppliedTaskNumber.Suid136, AppliedTaskNumber.Suid138, AppliedTaskNumber.Suid137,
                    AppliedTaskNumber.Suid139
                };

            allowedAppliedTasksForTemplate[TemplateNodeType.Workstation] = new List<AppliedTaskNumber>
                {
                    AppliedTaskNumber.NotSet, AppliedTaskNumber.Workstation, AppliedTaskNumber.ClientForLinux,
                    AppliedTaskNumber.LicensingExtension, AppliedTaskNumber.AccessControl,
                    AppliedTaskNumber.DevicesControl, AppliedTaskNumber.LocalMonitoring,
                    AppliedTaskNumber.LocalMacStatusManagement, AppliedTaskNumber.ProtectionComponentsMonitoring,
                    AppliedTaskNumber.MentorFunctions, AppliedTaskNumber.IdentificationSystemComponent,
                    AppliedTaskNumber.ProtectionSystemConfiguration, AppliedTaskNumber.UsbControl,
                    AppliedTaskNumber.SystemGuardExtension, AppliedTaskNumber.LicensingManagement,
                    AppliedTaskNumber.TrustedProgramsGroupExtension, AppliedTaskNumber.CalculationDigestsTrustedApplicationPrograms,
                    AppliedTaskNumber.ApplicationProgramsRunningControl, AppliedTaskNumber.ApplyPropertyFile,
                    AppliedTaskNumber.HierarchyAccessRightsEndoint, AppliedTaskNumber.HierarchyAccessRightsUsb,
                    AppliedTaskNumber.HierarchyAccessRightsButton, AppliedTaskNumber.EventLog
                };

            allowedAppliedTasksForTemplate[TemplateNodeType.Endpoint] = new List<AppliedTaskNumber>
                {
                    AppliedTaskNumber.TrustedProgramsGroupExtension, AppliedTaskNumber.UsbComponentAddition,
                    AppliedTaskNumber.UsbDigests, AppliedTaskNumber.LicensingOfMembers,
                    AppliedTaskNumber.TemporaryLicensingOfMembers, AppliedTaskNumber.SetLanguage
                };
        }

        protected AppliedTaskRule(AppliedTaskNumber code)
        {
            this.code = code;
        }

        /// <summary>
        /// When set, the node is rejected if the repository reports this task registered anywhere
        /// in the node's network; null disables that check.
        /// </summary>
        protected virtual AppliedTaskNumber? ForbiddenTaskOnNetwork
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Null disables the per-node check; otherwise the node is rejected if it already holds any
        /// of these codes.
        /// </summary>
        protected virtual AppliedTaskNumber[] ForbiddenTasksOnNode
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// A node holding any task in this group is accepted at once on the network path, which
        /// skips the all-sufficient and forbidden-task checks; it also lets this task coexist with
        /// an all-sufficient task whose code belongs to that group.
        /// </summary>
        protected virtual AppliedTaskGroup? GrantingTaskGroup
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// True stops this rule from rejecting nodes that already hold an all-sufficient task, and
        /// lets an all-sufficient rule accept this task beside it.
        /// </summary>
        protected virtual bool IgnoreAllSufficientFlag
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// An all-sufficient task is accepted only if every task already registered either ignores
        /// the flag or has a granting group containing this code, and rules that do not ignore the
        /// flag refuse nodes that already hold such a task.
        /// </summary>
        protected virtual bool IsAllSufficient
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Abstract, so each subclass must state which node kinds it applies to; both IsNodeTypeOk
        /// and IsTemplateNodeTypeCompatible read it.
        /// </summary>
        protected abstract NodeTypeForAppliedTask NodeType { get; }

        /// <summary>
        /// When set, at least one registered task must belong to this group, so an empty task list
        /// fails this check.
        /// </summary>
        protected virtual AppliedTaskGroup? RequiredTaskGroup
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Empty means no requirement; otherwise at least one, not all, of these codes must be
        /// registered, and a new array is returned on every read.
        /// </summary>
        protected virtual AppliedTaskNumber[] RequiredTasks
        {
            get
            {
                return new AppliedTaskNumber[0];
            }
        }

        /// <summary>
        /// Проверяет может ли узел отображаться в дереве сети.
        /// </summary>
        /// <param name="node">Узел для проверки.</param>
        /// <param name="repository">Репозиторий.</param>
        /// <returns>Может ли узел отображаться для текущего набора задач.</returns>
        public bool IsSatisfiedForNetworkNode(NetworkNode node, IEntityRepository repository)
        {
            bool typeIsOk = this.IsNodeTypeOk(node);
            if (!typeIsOk)
            {
                return false;
            }

            // Nodes of networks other than the own network pass on node type alone, and none of
            // the registration checks below runs for them.
            if (!node.Network.IsOwnNetwork)
            {
                return true;
            }

            // Codes come from node.AppliedTasks here, while the per-node forbidden-task check
            // reads node.AppliedTaskRegistrations instead.
            var appliedTasks = (from at in node.AppliedTasks select at.Code).ToArray();
            bool isNodeRegisteredInRequiredGroup = this.IsNodeRegisteredInRequiredGroup(repository, appliedTasks);
            if (!isNodeRegisteredInRequiredGroup)
            {
                return false;
            }

            bool existsRequiredTasks = this.ExistsRequiredTasks(appliedTasks);
            if (!existsRequiredTasks)
            {
                return false;
            }

            // Order matters: a matching granting group returns true before the all-sufficient and
            // forbidden-task checks, so those checks cannot reject such a node.
            bool isNodeRegisteredInGrantingGroup = this.IsNodeRegisteredInGrantingGroup(repository, appliedTasks);
            if (isNodeRegisteredInGrantingGroup)
            {
                return true;
            }

            // Whatever the variable names say here and below, each helper returns true when its
            // check passes and false when it rejects the node.
            bool existingSufficientRoleNotExists = this.CheckExistingAllSufficientRoles(appliedTasks);
            if (!existingSufficientRoleNotExists)
            {
                return false;
            }

            bool thisRoleIsAllSufficient = this.CheckIfThisRoleIsAllSufficient(repository, appliedTasks);
            if (!thisRoleIsAllSufficient)
            {
                return false;
            }

            // The network check asks the repository by node.NetworkId, so it covers registrations
            // on every node of that network, not just this one.
            bool forbiddenOnNetworkExists = this.CheckForbiddenTasksOnNetwork(node, repository);
            if (!forbiddenOnNetworkExists)
            {
                return false;
            }

            bool forbiddenOnNodeExists = this.CheckForbiddenTasksOnNode(node);
            if (!forbiddenOnNodeExists)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Проверяет может ли шаблон получить данную задачу.
        /// </summary>
        /// <param name="templateNodeType">Тип шаблона.</param>
        /// <param name="repository">Репозиторий.</param>
        /// <param name="saveData">Перезаписать ли существующие доп. задачи в базе.</param>
        /// <param name="registeredAppliedTasks">Уже зарегистрирводанные доп. задачи. Если saveData == true, то этот параметр игнорируется.</param>
        /// <returns>Может ли данный шаблон получить данную доп. задачу.</returns>
        public bool IsSatisfiedForTemplate(
            TemplateNodeType templateNodeType,
            IEntityRepository repository,
            bool saveData,
            IEnumerable<AppliedTaskNumber> registeredAppliedTasks = null)
        {
            // A null list counts as no registered tasks, so a rule with a RequiredTaskGroup or a
            // nonempty RequiredTasks is then rejected, while a rule without them passes every
            // later check.
            if (registeredAppliedTasks == null)
            {
                registeredAppliedTasks = new AppliedTaskNumber[0];
            }

            // The whitelist check and the node-type check both run even when saveData is true.
            bool roleCorrectForTemplate = this.IsRoleCorrectForTemplate(templateNodeType);
            if (!roleCorrectForTemplate)
            {
                return false;
            }

            bool templateNodeTypeCompatible = this.IsTemplateNodeTypeCompatible(templateNodeType);
            if (!templateNodeTypeCompatible)
            {
                return false;
            }

            // With saveData the registered tasks are ignored and only the two template checks
            // above decide.
            if (saveData)
            {
                return true;
            }

            // From here the sequence repeats the network-node path, but it has no own-network
            // shortcut and no forbidden-task checks.
            bool isNodeRegisteredInRequiredGroup = this.IsNodeRegisteredInRequiredGroup(repository, registeredAppliedTasks);
            if (!isNodeRegisteredInRequiredGroup)
            {
                return false;
            }

            bool existsRequiredTasks = this.ExistsRequiredTasks(registeredAppliedTasks);
            if (!existsRequiredTasks)
            {
                return false;
            }

            bool isNodeRegisteredInGrantingGroup = this.IsNodeRegisteredInGrantingGroup(repository, registeredAppliedTasks);
            if (isNodeRegisteredInGrantingGroup)
            {
                return true;
            }

            bool existingSufficientRoleNotExists = this.CheckExistingAllSufficientRoles(registeredAppliedTasks);
            if (!existingSufficientRoleNotExists)
            {
                return false;
            }

            bool thisRoleIsAllSufficient = this.CheckIfThisRoleIsAllSufficient(repository, registeredAppliedTasks);
            if (!thisRoleIsAllSufficient)
            {
                return false;
            }

            return true;
        }

        private static IEnumerable<AppliedTaskGroup> GetAppliedTaskGroupsFor(
            IEntityRepository repository, IEnumerable<AppliedTaskNumber> appliedTasks)
        {
            // SelectMany is deferred, so the repository is queried per task only while a caller
            // enumerates, and Contains stops at the first matching group; a group returned for
            // several tasks simply repeats.
            IEnumerable<AppliedTaskGroup> allGroups = appliedTasks.SelectMany(at => repository.GetAppliedTaskGroupByAppliedTaskCode((int)at));
            return allGroups;
        }

        private bool CheckExistingAllSufficientRoles(IEnumerable<AppliedTaskNumber> appliedTasks)
        {
            if (!this.IgnoreAllSufficientFlag)
            {
                // Looks up the rule for each registered code and fails if any of them is
                // all-sufficient; a rule that ignores the flag skips this check entirely.
                return !appliedTasks.Any(x => AppliedTaskRuleFactory.GetRule(x).IsAllSufficient);
            }

            return true;
        }

        private bool CheckForbiddenTasksOnNetwork(NetworkNode node, IEntityRepository repository)
        {
            if (this.ForbiddenTaskOnNetwork == null)
            {
                return true;
            }

            int networkNumber;
            bool isForbidenTaskRegisteredInNetwork = repository.IsTaskRegisteredInNetwork(
                this.ForbiddenTaskOnNetwork.Value, node.NetworkId, out networkNumber);
            return !isForbidenTaskRegisteredInNetwork;
        }

        private bool CheckForbiddenTasksOnNode(NetworkNode node)
        {
            if (this.ForbiddenTasksOnNode == null)
            {
                return true;
            }

            // Intersect treats the node's codes as a set, so one shared code is enough to reject
            // the node.
            var nodeAppliedTasks = node.AppliedTaskRegistrations.Select(x => x.AppliedTask.Code);
            bool anyForbiddenNodeTaskExists = this.ForbiddenTasksOnNode.Intersect(nodeAppliedTasks).Any();
            return !anyForbiddenNodeTaskExists;
        }

        private bool CheckIfThisRoleIsAllSufficient(IEntityRepository repository, IEnumerable<AppliedTaskNumber> appliedTasks)
        {
            if (!this.IsAllSufficient)
            {
                return true;
            }

            // Example: if the node holds tasks A and B, this rule passes only if A's rule ignores
            // the flag or A's granting group is among this code's groups, and likewise for B; a
            // rule with neither fails it, and an empty task list passes.
            return appliedTasks.Select(AppliedTaskRuleFactory.GetRule)
                .All(x => x.IgnoreAllSufficientFlag || this.IsAppliedTaskRegisteredInGroup(x.GrantingTaskGroup, this.code, repository));
        }

        private bool ExistsRequiredTasks(IEnumerable<AppliedTaskNumber> appliedTasks)
        {
            if (this.RequiredTasks.Length == 0)
            {
                return true;
            }

            // Example: RequiredTasks {A, B} passes with registered {B, C} and fails with {C}.
            return this.RequiredTasks.Any(requiredRole => appliedTasks.Any(existingRole => existingRole == requiredRole));
        }

        private bool IsAppliedTaskRegisteredInGroup(
            AppliedTaskGroup? appliedTaskGroup, AppliedTaskNumber appliedTaskNumber, IEntityRepository repository)
        {
            // A rule without a granting group never counts as registered in one, so it cannot
            // permit coexistence with an all-sufficient task.
            if (appliedTaskGroup == null)
            {
                return false;
            }

            // The code tested is the all-sufficient rule's own code, not the code of the rule
            // whose group is passed in.
            return repository.GetAppliedTaskGroupByAppliedTaskCode((int)appliedTaskNumber).Contains((AppliedTaskGroup)appliedTaskGroup);
        }

        private bool IsNodeRegisteredInGrantingGroup(IEntityRepository repository, IEnumerable<AppliedTaskNumber> appliedTasks)
        {
            // False here only means there is no early acceptance; it never rejects the node by
            // itself.
            if (this.GrantingTaskGroup == null || !appliedTasks.Any())
            {
                return false;
            }

            IEnumerable<AppliedTaskGroup> allGroups = GetAppliedTaskGroupsFor(repository, appliedTasks);
            bool isGrantingTaskGroupContainingAnyRole = allGroups.Contains((AppliedTaskGroup)this.GrantingTaskGroup);
            return isGrantingTaskGroupContainingAnyRole;
        }

        private bool IsNodeRegisteredInRequiredGroup(IEntityRepository repository, IEnumerable<AppliedTaskNumber> appliedTasks)
        {
            if (this.RequiredTaskGroup == null)
            {
                return true;
            }

            IEnumerable<AppliedTaskGroup> allGroups = GetAppliedTaskGroupsFor(repository, appliedTasks);
            bool isRequiredTaskGroupContainingAnyRole = allGroups.Contains((AppliedTaskGroup)this.RequiredTaskGroup);
            return isRequiredTaskGroupContainingAnyRole;
        }

        private bool IsNodeTypeOk(NetworkNode node)
        {
            // Each NodeTypeForAppliedTask value maps to runtime type tests on the node, and any
            // value not listed throws ArgumentException.
            switch (this.NodeType)
            {
                case NodeTypeForAppliedTask.All:
                    return true;

                case NodeTypeForAppliedTask.None:
                    return false;

                case NodeTypeForAppliedTask.WorkstationOrCoordinator:
                    return node is Coordinator || node is Workstation;

                case NodeTypeForAppliedTask.Coordinator:
                    return node is Coordinator;

                case NodeTypeForAppliedTask.Workstation:
                    return node is Workstation;

                case NodeTypeForAppliedTask.Endpoint:
                    return node is Endpoint;

                default:
                    throw new ArgumentException("NodeType");
            }
        }

        private bool IsRoleCorrectForTemplate(TemplateNodeType nodeType)
        {
            // Template types without a whitelist entry are rejected instead of making the indexer
            // throw.
            if (!allowedAppliedTasksForTemplate.ContainsKey(nodeType))
            {
                return false;
            }

            return allowedAppliedTasksForTemplate[nodeType].Contains(this.code);
        }

        private bool IsTemplateNodeTypeCompatible(TemplateNodeType templateNodeTypen)
        {
            // The Any template always fits; for the others, HasFlag is true only when all bits of
            // the tested kind are set in NodeType, so a combined NodeType fits each template kind
            // whose bits it contains.
            return templateNodeTypen == TemplateNodeType.Any
                   || (this.NodeType.HasFlag(NodeTypeForAppliedTask.Coordinator) && templateNodeTypen == TemplateNodeType.Coordinator)
                   || (this.NodeType.HasFlag(NodeTypeForAppliedTask.Workstation) && templateNodeTypen == TemplateNodeType.Workstation)
                   || (this.NodeType.HasFlag(NodeTypeForAppliedTask.Endpoint) && templateNodeTypen == TemplateNodeType.Endpoint);
        }
    }
}
