/*
 * Saves one settings section sent by a client and writes an audit entry whose type depends on the
 * section. When a security section differs from the stored one, it works out which network nodes
 * need their dictionaries reset. The reset then runs on a background task under a server block and
 * a database block. Failures during the save are logged, sent to clients as an error message and
 * audited as faults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lantevan.WinNcc.Communication.Server.Pipelines;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.Contracts.Journal;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Contracts.Settings;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Repositories;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Server;
using Lantevan.WinNcc.ExceptionHandling;
using Lantevan.WinNcc.Journals.AuditLogging;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Workflow;
using Unity;

namespace Lantevan.WinNcc.Server
{
    public class SetGlobalSettingsController : Controller
    {
        /// <summary>
        /// Resolved once here because the block methods use it from the background reset task,
        /// after Execute has returned.
        /// </summary>
        private readonly IServerStateService serverStateService;

        public SetGlobalSettingsController()
        {
            serverStateService = ServiceLocator.Current.Resolve<IServerStateService>();
        }

        public override void Execute(Guid sessionId, BaseRequest request)
        {
            var updateSettingsRequest = request as UpdateSettingsRequest;
            try
            {
                using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
                using (var serverSettingsManager = ServiceLocator.Current.Resolve<ServerSettingsManager>())
                {
                    // The stored security section is read before SaveSettings, so the comparison
                    // and node selection see the old values.
                    var securitySettings =
                        (SecuritySettingsSection)serverSettingsManager.LoadSettings(SettingsType.Security);
                    var isSecuritySettingsChanged = SecuritySettingsChanged(updateSettingsRequest, securitySettings);

                    serverSettingsManager.SaveSettings(updateSettingsRequest.Settings);

                    if (isSecuritySettingsChanged)
                    {
                        // Nodes are selected here, while the repository is still open; the
                        // background task receives only the finished dictionary, since the
                        // repository is disposed when the using block ends.
                        var affectedNodes = GetNodeIdsRequiresDictionaryReset(updateSettingsRequest.Settings as SecuritySettingsSection, securitySettings, repository);
                        // Execute does not wait for this task, so the success audit is written
                        // before the reset finishes, and errors inside the task do not reach the
                        // catch below.
                        Task.Run(() => ResetDictionaries(sessionId, affectedNodes));
                    }
                }

                LogSuccsessAuditEvent(GetLogAuditData(sessionId,updateSettingsRequest.Settings));
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "RetrievingData");
                SingletonEventPublisher.SendErrorMessageToClient(Guid.Empty, Guid.Empty,
                    Communication.Server.Properties.Resources.ErrorDuringUpdateGlobalSettings, MessageType.Error);
                LogFaultAuditEvent(GetLogAuditData(sessionId, updateSettingsRequest.Settings));
            }
        }

        /// <summary>
        /// The checks run in order, so a change reported as workstation-only yields only
        /// Workstation. A coordinator-only change yields Endpoint and Coordinator. Anything else
        /// yields Any, meaning all node types.
        /// </summary>
        private NetworkNodeType[] GetAffectedNodeTypes(SecuritySettingsSection newSettings, SecuritySettingsSection currentSettings)
        {
            if (currentSettings.IsOnlyWorkstationChanged(newSettings))
            {
                return new[] { NetworkNodeType.Workstation };
            }
            if (currentSettings.IsOnlyCoordinatorChanged(newSettings))
            {
                return new[] { NetworkNodeType.Endpoint, NetworkNodeType.Coordinator};
            }

            return new[]{NetworkNodeType.Any};
        }

        private LogAuditData GetLogAuditData(Guid sessionId, SettingsSection settings)
        {
            // Settings types not listed in the switch are audited with AuditEventType.None.
            var auditType = AuditEventType.None;
            switch (settings.SettingsType)
            {
                case SettingsType.Journal:
                    auditType = AuditEventType.JournalTimeStorageSettingsChange;
                    break;
                case SettingsType.ObjectOperations:
                    auditType = AuditEventType.CreationAndDeletionOfNetworkObjectsSettingChanged;
                    break;
                case SettingsType.AppliedTasks:
                    auditType = AuditEventType.RolesAdditionSettingChanged;
                    break;
                case SettingsType.Security:
                    auditType = AuditEventType.SecuritySettingsChanged;
                    break;
            }
            // Every settings type is audited under the own-network description with no network
            // identifier.
            return new LogAuditData(sessionId, AuditEventsLoggerConsts.OwnNetworkDescription,null, auditType);
        }

        private Dictionary<int, NetworkNodeType> GetNodeIdsRequiresDictionaryReset(SecuritySettingsSection newSettings, SecuritySettingsSection currentSettings, IEntityRepository repository)
        {
            var affectedNodeTypes = GetAffectedNodeTypes(newSettings, currentSettings);
            // For a password-only change, candidates are nodes with any task in the AllVPN group,
            // narrowed to the affected types. For example, a workstation-only change keeps only
            // workstation nodes, while Any keeps them all. Other changes use the repository's
            // type-based selection below.
            if (currentSettings.IsOnlyPasswordSettingsChanged(newSettings))
            {
                var nodes = repository.GetNetworkNodesWithAnyTaskInGroupForDictionaryReset(
                    AppliedTaskGroup.AllVPN);

                // Each entry maps a node's Id to its node type, which the reset processor receives
                // as is.
                return !affectedNodeTypes.Contains(NetworkNodeType.Any)
                    ? nodes.Where(x => affectedNodeTypes.Contains(x.GetNetworkNodeType()))
                        .ToDictionary(x => x.Id, x => x.GetNetworkNodeType())
                    : nodes.ToDictionary(x => x.Id, x => x.GetNetworkNodeType());
            }

            return repository.GetNetworkNodeIdsForResetDictionaries(affectedNodeTypes);
        }

        private void ReleaseComplexBlock()
        {
            serverStateService.ClearDbBlock();
            serverStateService.ClearServerBlock();
        }

        private void ResetDictionaries(Guid sessionId, Dictionary<int, NetworkNodeType> affectedNodes)
        {
            // If the blocks cannot be taken, the reset is skipped with no message.
            if (!SetComplexBlock())
            {
                return;
            }
            try
            {
                var resetDictionaryPorcessor = ServiceLocator.Current.Resolve<ResetDictionaryProcessor>();
                resetDictionaryPorcessor.Execute(sessionId,affectedNodes);
            }
            finally
            {
                // Both blocks are released even when the processor throws.
                ReleaseComplexBlock();
            }
        }

        private bool SecuritySettingsChanged(UpdateSettingsRequest updateSettingsRequest, SecuritySettingsSection settingsService)
        {
            // The cast is reached only when the section type is Security, because && stops at the
            // first false. The result uses SecuritySettingsSection's != against the stored
            // section.
            return updateSettingsRequest.Settings.SettingsType == SettingsType.Security &&
                   settingsService != (SecuritySettingsSection)updateSettingsRequest.Settings;
        }

        private bool SetComplexBlock()
        {
            // One day, 86,400,000 ms, fits in an int.
            var blockDurationInMilliSec = (int)TimeSpan.FromDays(1).TotalMilliseconds;
            if (!serverStateService.EnableServerBlock(string.Empty, Guid.Empty, Guid.Empty, false, blockDurationInMilliSec))
            {
                return false;
            }
            // The server block is taken first. If the database block then fails, the server block
            // is cleared so that neither block stays held.
            if (!serverStateService.EnableDbBlock(string.Empty, Guid.Empty, Guid.Empty,
                InternalLockState.NccModifyData, false, blockDurationInMilliSec))
            {
                serverStateService.ClearServerBlock();
                return false;
            }
            return true;
        }
    }
}
