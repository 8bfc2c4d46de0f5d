/*
 * Builds create, update and delete operations for applied-task registrations on network nodes by
 * comparing the current BanClir import file with the previous one. The constructor caches the
 * added, deleted and full line sets, all keyed by the "Id_NO" node column and the "Id_App" role
 * code column, and derives per-role node sets from them. Analyze then emits creates, then updates,
 * then deletes. Create and update rows are matched to cached applied tasks by code, filtered by
 * skip rules and turned into operations. For IP address server registrations, the permission level
 * depends on whether the node holds the IpLir role now and whether it held it in the previous
 * file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Journals;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportEntityAnalyzers
{
    /// <summary>
    /// Производит анализ регистраций задач
    /// </summary>
    public class AppliedTaskRegistrationAnalyzer : ImportEntityAnalyzerBase
    {
        /// <summary>
        /// Task codes that never produce a create or update operation; NeedSkipping checks them.
        /// Delete operations are not filtered by this list.
        /// </summary>
        private readonly int[] appTaskSkipCodes =
            {
                (int)AppliedTaskNumber.CoordinatorEndpoint, (int)AppliedTaskNumber.CoordinatorEndpointWithOpenInternet, (int)AppliedTaskNumber.Authentification256, (int)AppliedTaskNumber.Manager,  // 128, 135, 2, 3
                (int)AppliedTaskNumber.Mac, (int)AppliedTaskNumber.GeneralEssense, (int)AppliedTaskNumber.MirrorDbms, (int)AppliedTaskNumber.ReserveKs, // 6, 7, 10, 11
                (int)AppliedTaskNumber.Mftp, (int)AppliedTaskNumber.CryptoProDigitalSignature, (int)AppliedTaskNumber.ExchangeAssymmetricKey, (int)AppliedTaskNumber.FileExchange, //20 22 25 27
                (int)AppliedTaskNumber.UsedInServiceGoal, (int)AppliedTaskNumber.ForceStubSs , (int)AppliedTaskNumber.MirrorReserveKs, (int)AppliedTaskNumber.CASU, //31, 34, 35, 36
                (int)AppliedTaskNumber.Solaris, (int)AppliedTaskNumber.NetworkDgmeh, (int)AppliedTaskNumber.ClusterSolaris, (int)AppliedTaskNumber.CrlDelivery,  // 38, 39, 40,33
                (int)AppliedTaskNumber.IgnoredTaskCode, (int)AppliedTaskNumber.GostStrongStamp, (int)AppliedTaskNumber.PolicyManager // 42, 43, 12
            };

        private readonly string bankTypeKey = "BankType";
        /// <summary>
        /// Lines of the current BanClir file that are new relative to the previous file; each line
        /// is a column-name to value map.
        /// </summary>
        private readonly IEnumerable<IDictionary<string, string>> addedLines;
        private readonly IEnumerable<IDictionary<string, string>> allLines;
        private readonly IEnumerable<string> currentNodesWithIpLir;
        /// <summary>
        /// Lines of the previous BanClir file missing from the current one. A line that changed
        /// appears in both this set and addedLines.
        /// </summary>
        private readonly IEnumerable<IDictionary<string, string>> deletedLines;
        /// <summary>
        /// Nodes holding either endpoint role in the current file; IpLir rows on these nodes are
        /// skipped for creates and deletes.
        /// </summary>
        private readonly HashSet<string> endpointNodes;
        /// <summary>
        /// Every node identifier in the current file, plus the trusted gateway and the NCC inner
        /// identifier. Added, deleted and updated rows on nodes outside this set are dropped.
        /// </summary>
        private readonly HashSet<string> existingNetworkNodeIdentifiers;
        /// <summary>
        /// Holds nodes that carry IpAddrServerCode, not IpLirCode; SkipIpLir uses it to drop IpLir
        /// rows on such nodes.
        /// </summary>
        private readonly HashSet<string> iplirNodes;
        private readonly HashSet<string> clientForLinuxNodes;
        private readonly HashSet<string> mobileNodes;
        private readonly string nodeIdentifierKey = "Id_NO";
        private readonly IEnumerable<string> previousNodesWithIpLir;
        private readonly string roleCodeKey = "Id_App";

        private const Char PermissionsNotSet = 'B';
        private const Char MinimumPermissions = '0';
        private const Char UsualPermissions = '1';
        /// <summary>
        /// Level given to IP address server registrations on nodes that hold the IpLir role in the
        /// current file.
        /// </summary>
        private const Char MaximumPermissions = '2';

        public AppliedTaskRegistrationAnalyzer(IImportDeltaContainer deltaContainer, IImportOperationCache operationCache, IEnumerable<ImportErrorDescription> currentErrorData, IEnumerable<ImportErrorDescription> previousErrorData)
            : base(deltaContainer, operationCache, currentErrorData, previousErrorData)
        {
            // allLines must be assigned before the node sets below are built, because each
            // Get...Nodes method reads it.
            addedLines = GetFilteredAddedLines(ImportFileType.BanClir);
            deletedLines = GetFilteredDeletedLines(ImportFileType.BanClir);
            allLines = GetAllLinesForCurrentFile(ImportFileType.BanClir);
            endpointNodes = GetEndpointNodes();
            iplirNodes = GetIpLirNodes();
            clientForLinuxNodes = GetClientForLinuxNodes();
            mobileNodes = GetMobileNodes();
            var addsToNodes = GetAllLinesForCurrentFile(ImportFileType.BanClir);
            existingNetworkNodeIdentifiers = new HashSet<string>(addsToNodes.Select(str => str[nodeIdentifierKey]));
            // Both special identifiers are added even when the file lacks them, so registrations
            // on them pass the existence filters.
            if (!existingNetworkNodeIdentifiers.Contains(TrustedGateway.Item3))
            {
                existingNetworkNodeIdentifiers.Add(TrustedGateway.Item3);
            }

            if (!existingNetworkNodeIdentifiers.Contains(NccInnerNetworkIdentifier))
            {
                existingNetworkNodeIdentifiers.Add(NccInnerNetworkIdentifier);
            }

            // These two are deferred queries, so each Contains call in the permission updaters
            // enumerates its source again.
            currentNodesWithIpLir = allLines.Where(taskInfo => taskInfo[roleCodeKey] == IpLirCode).Select(x => x[nodeIdentifierKey]);
            previousNodesWithIpLir = GetAllLinesForPreviousFile(ImportFileType.BanClir)
                .Where(taskInfo => taskInfo[roleCodeKey] == IpLirCode)
                .Select(x => x[nodeIdentifierKey]);

        }

        /// <summary>
        /// Creates come first, then updates, then deletes, so the container keeps that order.
        /// </summary>
        public override IOperationContainer Analyze()
        {
            var result = new OperationContainerBase();
            result.AddRange(AddCreateRegistrationInRolesOperations());
            result.AddRange(AddUpdatedRegistrationInRoleOperations());
            result.AddRange(AddDeletedRegistrationInRoleOperations());
            return result;
        }

        /// <summary>
        /// The four skip filters drop IpLir rows on nodes that also carry an endpoint,
        /// IpAddrServer, ClientForLinux or mobile role. The join compares Id_App with the task code
        /// written as four uppercase hex digits, so code 26 matches only "001A". Rows with no
        /// matching cached task are dropped. The rest are ordered by the cached priority (Item2).
        /// </summary>
        private IEnumerable<IOperation> AddCreateRegistrationInRolesOperations()
        {
            var addedRegistrations = GetAddedRegistrations();
            var appliedTaskOperationIds = OperationCache.GetAppliedTaskData();
            var sortedRegistrations = addedRegistrations
                .Where(x => !SkipIpLir(x))
                .Where(x => !SkipEndpoint(x))
                .Where(x => !SkipForClientForLinux(x))
                .Where(x => !SkipForMobile(x))
                .Join(
                    appliedTaskOperationIds,
                    outer => outer[roleCodeKey],
                    inner => ((int)inner.Key).ToString("X4"),
                    (outer, inner) =>
                    new RoleRegistrationData(inner.Key, outer[nodeIdentifierKey], outer[bankTypeKey], inner.Value.Item2))
                      .OrderBy(item => item.Priority);
            return GetCreateAndUpdateOperations(sortedRegistrations, OperationMode.Create);
        }

        /// <summary>
        /// Each deleted registration has its code parsed from the Id_App text. Rows whose task or
        /// node has no cached id produce null and are left out. Deletes skip appTaskSkipCodes and
        /// the MonitoringAgent mapping.
        /// </summary>
        private IEnumerable<IOperation> AddDeletedRegistrationInRoleOperations()
        {
            var listResult = new List<IOperation>();
            IEnumerable<IDictionary<string, string>> deletedRegistrations = GetDeletedRegistrations();

            foreach (var lineData in deletedRegistrations)
            {
                var taskCode = DosNccFieldParser.ConvertToInteger(lineData[roleCodeKey], true);
                IOperation deleteOperation = this.CreateOperation(taskCode, lineData[nodeIdentifierKey], OperationMode.Delete);
                if (deleteOperation != null)
                {
                    listResult.Add(deleteOperation);
                }
            }

            return listResult;
        }

        /// <summary>
        /// Updates cover two groups of IP address server rows. The first group is rows whose line
        /// changed, meaning they appear in both the added and deleted sets. The second group is
        /// unchanged rows on nodes whose IpLir registration was added or removed. Each group has
        /// its permission level recalculated before it is appended.
        /// </summary>
        private IEnumerable<IOperation> AddUpdatedRegistrationInRoleOperations()
        {
            var sortedRegistrations = new List<RoleRegistrationData>();
            IEnumerable<IDictionary<string, string>> updatedRegistrations = GetUpdatedIpAddrServerRegistrations();
            // RegistartionToRegistrationData returns a materialized list. Because of that, the
            // permission updaters' in-place changes carry through to GetCreateAndUpdateOperations.
            var updatedData = RegistartionToRegistrationData(updatedRegistrations);

            UpdatePermissionsForVpnCoorinatorWhenIpLirIsAdded(updatedData);
            UpdatePermissionsForVpnCoorinatorWhenIpLirIsDeleted(updatedData);
            UpdatePermissionsForVpnCoorinatorWhenIpLirIsUpdated(updatedData);

            sortedRegistrations.AddRange(updatedData);
            IEnumerable<IDictionary<string, string>> notUpdatedRegistrations = GetNotUpdatedIpAddrServerRegistrations(updatedRegistrations);
            var notUpdatedData = RegistartionToRegistrationData(notUpdatedRegistrations);
            UpdatePermissionsForVpnCoorinatorWhenIpLirIsAdded(notUpdatedData);
            UpdatePermissionsForVpnCoorinatorWhenIpLirIsDeleted(notUpdatedData);
            UpdatePermissionsForVpnCoorinatorWhenIpLirIsUpdated(notUpdatedData);


            sortedRegistrations.AddRange(notUpdatedData);
            return GetCreateAndUpdateOperations(sortedRegistrations, OperationMode.Update);
        }

        /// <summary>
        /// Returns null when the cache has no id for the task code or the node; every caller
        /// discards nulls. The resulting operation carries only the two ids, and callers may add
        /// parameters.
        /// </summary>
        private IOperation CreateOperation(int taskCode, string networkNodeIdentifier, OperationMode operationMode)
        {
            Guid taskId = this.OperationCache.GetAppliedTaskOperationId(taskCode);
            Guid networkNodeId = OperationCache.GetEntityObjectByInnerNetworkIdentifier(networkNodeIdentifier, DomainModel.NetworkNode);
            if (taskId == Guid.Empty || networkNodeId == Guid.Empty)
            {
                return null;
            }

            OperationBase operation = this.OperationFactory.CreateOperation(DomainModel.AppliedTaskRegistration, operationMode);
            operation.OperationData.Add("AppliedTask", taskId);
            operation.OperationData.Add("NetworkNode", networkNodeId);
            return operation;
        }
        private IEnumerable<IDictionary<string, string>> GetAddedRegistrations()
        {
            // Node identifiers from added lines that are new to the whole file set, meaning absent
            // from the previous file. The two special identifiers are excluded.
            var newNodeIdentifiers = new HashSet<string>(GetFilteredAddedLines(ImportFileType.BanClir).Select(str => str[nodeIdentifierKey]).Where(x => x != NccInnerNetworkIdentifier && x != TrustedGateway.Item3));
            var previousNetworkNodes = new HashSet<string>(GetAllLinesForPreviousFile(ImportFileType.BanClir).Select(str => str[nodeIdentifierKey]));
            var newNetworkNodes = new HashSet<string>(newNodeIdentifiers.Where(a => !previousNetworkNodes.Contains(a)));
            // For a new node, every current line on it counts as an added registration, not only
            // the lines marked as added.
            List<IDictionary<string, string>> appTasksForUpdateRegistration = allLines.Where(registration => newNetworkNodes.Contains(registration[nodeIdentifierKey])).ToList();
            // Keeps added lines that are not also deleted for the same role and node, which
            // excludes changed lines, and that sit on a known node. BanClirComparer then merges in
            // the new-node lines without duplicates.
            IEnumerable<IDictionary<string, string>> result = addedLines.Where(a => !deletedLines.Any(d => d[roleCodeKey] == a[roleCodeKey] && d[nodeIdentifierKey] == a[nodeIdentifierKey])
                && existingNetworkNodeIdentifiers.Contains(a[nodeIdentifierKey])).Union(appTasksForUpdateRegistration, new BanClirComparer());
            return result;
        }

        /// <summary>
        /// Collects nodes whose IpLir registration was removed or created in this import. Union
        /// drops repeated identifiers.
        /// </summary>
        private List<string> GetChangedIpLirRegistrationNodes()
        {
            IEnumerable<string> deletedNodesWithIpLir =
                GetDeletedRegistrations().Where(x => x[roleCodeKey] == IpLirCode).Select(x => x[nodeIdentifierKey]);
            IEnumerable<string> addedNodes =
                GetAddedRegistrations().Where(x => x[roleCodeKey] == IpLirCode).Select(x => x[nodeIdentifierKey]);
            List<string> changedNodes = deletedNodesWithIpLir.Union(addedNodes).ToList();
            return changedNodes;
        }

        /// <summary>
        /// NeedSkipping receives the whole set for each item so it can look for a companion
        /// StateWatcher on the same node.
        /// </summary>
        private IEnumerable<IOperation> GetCreateAndUpdateOperations(IEnumerable<RoleRegistrationData> registrationsData, OperationMode operationMode)
        {
            List<IOperation> result = registrationsData
                .Where(x => !NeedSkipping(x, registrationsData))
                .Select(x => GetUpdateOrCreateRegistrationInRoleOperation(x, operationMode))
                .Where(x => x != null)
                .ToList();
            return result;
        }

        /// <summary>
        /// The mirror of the added filter: deleted lines not re-added for the same role and node,
        /// on known nodes. IpLir rows on endpoint nodes are excluded.
        /// </summary>
        private IEnumerable<IDictionary<string, string>> GetDeletedRegistrations()
        {
            IEnumerable<IDictionary<string, string>> result = deletedLines
                .Where(a => !addedLines.Any(d => d[roleCodeKey] == a[roleCodeKey] && d[nodeIdentifierKey] == a[nodeIdentifierKey])
                            && existingNetworkNodeIdentifiers.Contains(a[nodeIdentifierKey])).Where(x => !SkipEndpoint(x));
            return result;
        }

        private HashSet<string> GetEndpointNodes()
        {
            return new HashSet<string>(allLines.Where(x => x[roleCodeKey] == EndpointCode || x[roleCodeKey] == EndpointWithOpenInternetCode)
                .Select(x => x[nodeIdentifierKey]));
        }

        private HashSet<string> GetIpLirNodes()
        {
            return new HashSet<string>(allLines.Where(x => x[roleCodeKey] == IpAddrServerCode).Select(x => x[nodeIdentifierKey]));
        }

        private HashSet<string> GetClientForLinuxNodes()
        {
            return new HashSet<string>(allLines.Where(x => x[roleCodeKey] == ClientForLinuxCode).Select(x => x[nodeIdentifierKey]));
        }

        private HashSet<string> GetMobileNodes()
        {
            return new HashSet<string>(allLines.Where(x => x[roleCodeKey] == MobileCode).Select(x => x[nodeIdentifierKey]));
        }

        /// <summary>
        /// Finds IP address server rows on known nodes that are not already in the updated set and
        /// whose node's IpLir registration changed. These rows are re-sent so that their permission
        /// level follows the IpLir change.
        /// </summary>
        private IEnumerable<IDictionary<string, string>> GetNotUpdatedIpAddrServerRegistrations(IEnumerable<IDictionary<string, string>> updatedRegistrations)
        {
            var changedIpLirRegistrationNodes = new HashSet<string>(GetChangedIpLirRegistrationNodes());
            var registrations = allLines.Where(a => a[roleCodeKey] == IpAddrServerCode && existingNetworkNodeIdentifiers.Contains(a[nodeIdentifierKey])).Except(updatedRegistrations).Where(x => changedIpLirRegistrationNodes.Contains(x[nodeIdentifierKey])).ToList();
            return registrations;
        }

        /// <summary>
        /// A line present in both the added and deleted sets for the same node and role is treated
        /// as an edited IP address server registration.
        /// </summary>
        private IEnumerable<IDictionary<string, string>> GetUpdatedIpAddrServerRegistrations()
        {
            return addedLines
                .Where(a => a[roleCodeKey] == IpAddrServerCode
                            && deletedLines.Any(d => d[roleCodeKey] == a[roleCodeKey] && d[nodeIdentifierKey] == a[nodeIdentifierKey])
                            && existingNetworkNodeIdentifiers.Any(identifier => identifier == a[nodeIdentifierKey]));
        }

        private IOperation GetUpdateOrCreateRegistrationInRoleOperation(RoleRegistrationData registrationData, OperationMode operationMode)
        {
            // A MonitoringAgent registration is issued against the StateWatcher task. This changes
            // the data object itself, so later checks see StateWatcher.
            if (registrationData.AppliedTaskNumber == AppliedTaskNumber.MonitoringAgent)
            {
                registrationData.AppliedTaskNumber = AppliedTaskNumber.StateWatcher;
            }

            IOperation operation = this.CreateOperation((int)registrationData.AppliedTaskNumber, registrationData.NetworkNodeIdentifier, operationMode);
            if (operation != null)
            {
                this.SetRegistrationParameters(operation, registrationData);
            }

            return operation;
        }

        private bool NeedSkipping(RoleRegistrationData registrationData, IEnumerable<RoleRegistrationData> registrationsData)
        {
            var code = registrationData.AppliedTaskNumber;
            // A MonitoringAgent row is kept only if the same set contains a StateWatcher row for
            // its node. SingleOrDefault throws InvalidOperationException when more than one such
            // StateWatcher row exists.
            if (code == AppliedTaskNumber.MonitoringAgent && registrationsData.SingleOrDefault(x => x.NetworkNodeIdentifier == registrationData.NetworkNodeIdentifier && x.AppliedTaskNumber == AppliedTaskNumber.StateWatcher) == null)
            {
                return true;
            }

            return appTaskSkipCodes.Any(item => item == (int)code);
        }

        /// <summary>
        /// This is an inner join on the four-digit hex code, so rows whose code has no cached task
        /// disappear from the result.
        /// </summary>
        private List<RoleRegistrationData> RegistartionToRegistrationData(IEnumerable<IDictionary<string, string>> registrations)
        {
            var appliedTaskOperationIds = OperationCache.GetAppliedTaskData();
            var result = registrations
                .Join(
                    appliedTaskOperationIds,
                    outer => outer[roleCodeKey],
                    inner => ((int)inner.Key).ToString("X4"),
                    (outer, inner) =>
                    new RoleRegistrationData(inner.Key, outer[nodeIdentifierKey], outer[bankTypeKey], inner.Value.Item2));
            return result.ToList();
        }

        private void SetRegistrationParameters(IOperation operation, RoleRegistrationData registrationData)
        {
            // For IP address server tasks, the first character of the BankType column is sent when
            // that column is non-empty.
            if (registrationData.AppliedTaskNumber == AppliedTaskNumber.IPAddrServer)
            {
                if (registrationData.BankType != null)
                {
                    operation.OperationData.Add("OpenInternetServerSign", registrationData.BankType.ToString());
                }
            }

            if (registrationData.AppliedTaskNumber == AppliedTaskNumber.IPAddrServer)
            {
                // PermissionLevel is always added for IP address server tasks. It is null when the
                // updaters left the level unset, for example when the node had no IpLir role in
                // either file.
                operation.OperationData.Add("PermissionLevel", registrationData.PermissionLevel.HasValue ? registrationData.PermissionLevel.ToString() : null);
            }
        }

        /// <summary>
        /// Drops only IpLir rows, and only on nodes with an endpoint role. Rows for other roles on
        /// those nodes pass.
        /// </summary>
        private bool SkipEndpoint(IDictionary<string, string> taskInfo)
        {
            return taskInfo[roleCodeKey] == IpLirCode && endpointNodes.Contains(taskInfo[nodeIdentifierKey]);
        }

        private bool SkipIpLir(IDictionary<string, string> taskInfo)
        {
            return taskInfo[roleCodeKey] == IpLirCode && iplirNodes.Contains(taskInfo[nodeIdentifierKey]);
        }

        private bool SkipForClientForLinux(IDictionary<string, string> taskInfo)
        {
            return taskInfo[roleCodeKey] == IpLirCode && clientForLinuxNodes.Contains(taskInfo[nodeIdentifierKey]);
        }

        private bool SkipForMobile(IDictionary<string, string> taskInfo)
        {
            return taskInfo[roleCodeKey] == IpLirCode && mobileNodes.Contains(taskInfo[nodeIdentifierKey]);
        }

        /// <summary>
        /// A node with IpLir in the current file but not in the previous one gets
        /// MaximumPermissions.
        /// </summary>
        private void UpdatePermissionsForVpnCoorinatorWhenIpLirIsAdded(IEnumerable<RoleRegistrationData> registrationsData)
        {
          registrationsData.Where(x => !previousNodesWithIpLir.Contains(x.NetworkNodeIdentifier) && currentNodesWithIpLir.Contains(x.NetworkNodeIdentifier)).ToList().ForEach(x => x.PermissionLevel = MaximumPermissions);
        }

        /// <summary>
        /// A node that held IpLir previously but not now has its level cleared to null.
        /// </summary>
        private void UpdatePermissionsForVpnCoorinatorWhenIpLirIsDeleted(IEnumerable<RoleRegistrationData> registrationsData)
        {
            registrationsData.Where(x => previousNodesWithIpLir.Contains(x.NetworkNodeIdentifier) && !currentNodesWithIpLir.Contains(x.NetworkNodeIdentifier)).ToList().ForEach(x => x.PermissionLevel = null);
        }

        /// <summary>
        /// A node holding IpLir in both files also gets MaximumPermissions. Combined with the added
        /// case, any node with IpLir now ends at maximum.
        /// </summary>
        private void UpdatePermissionsForVpnCoorinatorWhenIpLirIsUpdated(IEnumerable<RoleRegistrationData> registrationsData)
        {
            registrationsData.Where(x => previousNodesWithIpLir.Contains(x.NetworkNodeIdentifier) && currentNodesWithIpLir.Contains(x.NetworkNodeIdentifier)).ToList().ForEach(x => x.PermissionLevel = MaximumPermissions);
        }

        /// <summary>
        /// Mutable carrier for one registration row. Its task number and permission level are
        /// rewritten in place during analysis.
        /// </summary>
        private class RoleRegistrationData
        {
            public RoleRegistrationData(AppliedTaskNumber appliedTaskNumber, string networkNodeIdentifier, string bankType, int priority)
            {
                this.AppliedTaskNumber = appliedTaskNumber;
                this.NetworkNodeIdentifier = networkNodeIdentifier;
                this.Priority = priority;
                // Only the first character of BankType is kept, so "1X" becomes '1'. A null or
                // empty value leaves BankType null.
                if (!string.IsNullOrEmpty(bankType))
                {
                    this.BankType = bankType[0];
                }
            }

            public AppliedTaskNumber AppliedTaskNumber { get; set; }
            public char? BankType { get; set; }
            public string NetworkNodeIdentifier { get; set; }
            public char? PermissionLevel { get; set; }
            public int Priority { get; set; }
        }
    }
}
