/*
 * Turns the added and deleted lines of the user-list import file into operations that create or
 * delete registrations of users, and sometimes of collectives, on network nodes. Analyze first
 * runs Initialization, which scans the whole current and previous user-list files to find which
 * collective identifiers count as divisions and which users each node has in the current file. The
 * delete and create passes read that shared state, so they must run after it. Registrations whose
 * node or linked object cannot be resolved through the operation cache come back null and are
 * dropped, and delete operations are added to the container ahead of create operations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportEntityAnalyzers
{
    public class LinkableObjectRegistrationOnNodesAnalyzer : ImportEntityAnalyzerBase
    {
        /// <summary>
        /// Maps each node identifier (Id_NO) in the current user-list file to the set of user
        /// identifiers (Id_Abn) on its lines; it is filled by Initialization.
        /// </summary>
        private Dictionary<string, HashSet<string>> currentNodeUsers;
        /// <summary>
        /// Collective identifiers (Id_UG) that are divisions in the current file; it is rebuilt on
        /// every Initialization call.
        /// </summary>
        private HashSet<string> divisionsCurrent;
        /// <summary>
        /// Collective identifiers that were divisions in the previous file, found by the same rule
        /// as the current set.
        /// </summary>
        private HashSet<string> divisionsPrevious;
        public LinkableObjectRegistrationOnNodesAnalyzer(IImportDeltaContainer deltaContainer, 
            IImportOperationCache operationCache, 
            IEnumerable<ImportErrorDescription> currentErrorData, 
            IEnumerable<ImportErrorDescription> previousErrorData)
            : base(deltaContainer, operationCache, currentErrorData, previousErrorData)
        {
        }

        public override IOperationContainer Analyze()
        {
            IOperationContainer operations = new OperationContainerBase();
            // Both passes below read the sets built here, so this call must come first.
            Initialization();
            operations.AddRange(GetDeleteOperations());
            operations.AddRange(GetCreateOperations());
            return operations;
        }

        private bool CollectiveIsDivision(string collectiveTypeIdentifier)
        {
            return divisionsCurrent.Contains(collectiveTypeIdentifier);
        }

        private bool CollectiveWasDivision(string collectiveTypeIdentifier)
        {
            return divisionsPrevious.Contains(collectiveTypeIdentifier);
        }

        /// <summary>
        /// Returns null unless both ids are non-empty, for example when a cache lookup found
        /// nothing; callers remove these nulls afterwards.
        /// </summary>
        private IOperation CreateOperation(Guid getNetworkNodeOperationId, Guid getLinkableNetworkObjectOperationId, OperationMode operationMode)
        {
            IOperation operation = null;
            if (getNetworkNodeOperationId != Guid.Empty
                && getLinkableNetworkObjectOperationId != Guid.Empty)
            {
                operation = OperationFactory.CreateOperation(DomainModel.Collective, operationMode);
                operation.OperationData.Add("LinkableNetworkObject", getLinkableNetworkObjectOperationId);
                operation.OperationData.Add("NetworkNode", getNetworkNodeOperationId);
            }
            return operation;
        }
        /// <summary>
        /// The four branches below cover every was/is combination exactly once. Each added line
        /// therefore yields one user-on-node registration, plus a collective-on-node registration
        /// whenever the collective is a division in the current file, whatever it was before.
        /// </summary>
        private IEnumerable<IOperation> GetCreateOperations()
        {
            var operations = new List<IOperation>();

            foreach (var line in GetFilteredAddedLines(ImportFileType.UserList))
            {
                var collectiveTypeIdentifier = line["Id_UG"];
                if (!CollectiveWasDivision(collectiveTypeIdentifier) && CollectiveIsDivision(collectiveTypeIdentifier))
                {
                    operations.Add(GetRegistrationByInnerNetworkIdentifierOperation(line["Id_Abn"], line["Id_NO"], OperationMode.Create));
                    operations.Add(GetRegistrationByCollectiveTypeIdentifierOperation(collectiveTypeIdentifier, line["Id_NO"], OperationMode.Create));
                }

                if (CollectiveWasDivision(collectiveTypeIdentifier) && CollectiveIsDivision(collectiveTypeIdentifier))
                {
                    operations.Add(GetRegistrationByInnerNetworkIdentifierOperation(line["Id_Abn"], line["Id_NO"], OperationMode.Create));
                    operations.Add(GetRegistrationByCollectiveTypeIdentifierOperation(collectiveTypeIdentifier, line["Id_NO"], OperationMode.Create));
                }

                if (CollectiveWasDivision(collectiveTypeIdentifier) && !CollectiveIsDivision(collectiveTypeIdentifier))
                {
                    operations.Add(GetRegistrationByInnerNetworkIdentifierOperation(line["Id_Abn"], line["Id_NO"], OperationMode.Create));
                }

                if (!CollectiveWasDivision(collectiveTypeIdentifier) && !CollectiveIsDivision(collectiveTypeIdentifier))
                {
                    operations.Add(GetRegistrationByInnerNetworkIdentifierOperation(line["Id_Abn"], line["Id_NO"], OperationMode.Create));
                }
            }
            operations.RemoveAll(x => x == null);
            return operations;
        }
        /// <summary>
        /// A user registration is deleted only if the same user is not still listed on the same
        /// node in the current file, whichever branch applies. The collective registration is
        /// deleted only when the collective was a division before and still is one.
        /// </summary>
        private IEnumerable<IOperation> GetDeleteOperations()
        {
            var operations = new List<IOperation>();
            foreach (var line in GetFilteredDeletedLines(ImportFileType.UserList))
            {
                var collectiveTypeIdentifier = line["Id_UG"];
                if (CollectiveWasDivision(collectiveTypeIdentifier) && CollectiveIsDivision(collectiveTypeIdentifier))
                {
                    if (!HasOtherRegistration(line))
                    {
                        operations.Add(GetRegistrationByInnerNetworkIdentifierOperation(line["Id_Abn"], line["Id_NO"], OperationMode.Delete));
                    }
                    operations.Add(GetRegistrationByCollectiveTypeIdentifierOperation(collectiveTypeIdentifier, line["Id_NO"], OperationMode.Delete));
                }

                // This branch covers collectives that were not divisions, whatever they are now.
                if (!CollectiveWasDivision(collectiveTypeIdentifier) && !HasOtherRegistration(line))
                {
                    operations.Add(GetRegistrationByInnerNetworkIdentifierOperation(line["Id_Abn"], line["Id_NO"], OperationMode.Delete));
                }
                if (CollectiveWasDivision(collectiveTypeIdentifier) && !CollectiveIsDivision(collectiveTypeIdentifier) && !HasOtherRegistration(line))
                {
                    operations.Add(GetRegistrationByInnerNetworkIdentifierOperation(line["Id_Abn"], line["Id_NO"], OperationMode.Delete));
                }
            }
            // CreateOperation returns null for unresolved identifiers. Those entries are dropped
            // here so callers get only real operations.
            operations.RemoveAll(x => x == null);
            return operations;
        }

        /// <summary>
        /// Resolves the node through its inner network identifier and the linkable object through
        /// the collective type number. The resulting Collective operation links that object to the
        /// node.
        /// </summary>
        private IOperation GetRegistrationByCollectiveTypeIdentifierOperation(string collectiveTypeIdentifier, string networkNodeInnerNetworkIdentifier, OperationMode operationMode)
        {
            var getNetworkNodeOperationId = OperationCache.GetEntityObjectByInnerNetworkIdentifier(networkNodeInnerNetworkIdentifier, DomainModel.NetworkNode);
            var getTerminalOperationId = OperationCache.GetLinkableNetworkObjectByCollectiveTypeNumber(collectiveTypeIdentifier);
            return CreateOperation(getNetworkNodeOperationId, getTerminalOperationId, operationMode);
        }
        /// <summary>
        /// Same as the method above, but the linkable object is the user, found by its inner
        /// network identifier under DomainModel.User.
        /// </summary>
        private IOperation GetRegistrationByInnerNetworkIdentifierOperation(string userInnerNetworkIdentifier, string networkNodeInnerNetworkIdentifier, OperationMode operationMode)
        {
            var getNetworkNodeOperationId = OperationCache.GetEntityObjectByInnerNetworkIdentifier(networkNodeInnerNetworkIdentifier, DomainModel.NetworkNode);
            var getTerminalOperationId = OperationCache.GetEntityObjectByInnerNetworkIdentifier(userInnerNetworkIdentifier, DomainModel.User);
            return CreateOperation(getNetworkNodeOperationId, getTerminalOperationId, operationMode);
        }

        /// <summary>
        /// True when the current file still pairs this line's node with this line's user, for
        /// example through a line of another collective. Deleting the user registration in that
        /// case would remove a link that still exists.
        /// </summary>
        private bool HasOtherRegistration(IDictionary<string, string> line)
        {
            var networkNodeKey = line["Id_NO"];
            var userInnerNetworkIdentifier = line["Id_Abn"];
            // The ContainsKey check comes first, so a node that is absent from the current file
            // gives false instead of a lookup failure.
            return currentNodeUsers.ContainsKey(networkNodeKey) && currentNodeUsers[networkNodeKey].Contains(userInnerNetworkIdentifier);
        }

        private void Initialization()
        {
            divisionsCurrent = new HashSet<string>();
            divisionsPrevious = new HashSet<string>();

            //Current divisions
            var currentLines = GetAllLinesForCurrentFile(ImportFileType.UserList);
            {
                // A collective is a division when it has more than one line and more than one
                // distinct user. For example, G1 with users A and B qualifies, while G1 with two
                // lines that both have user A does not, and a single line never does.
                var collectiveIdentifiers = currentLines
                    .GroupBy(obj => obj["Id_UG"])
                    .Where(group => group.Count() > 1 && group.GroupBy(item => item["Id_Abn"]).Count() > 1)
                    .Select(group => group.Key);
                foreach (var collectiveIdentifier in collectiveIdentifiers)
                {
                    divisionsCurrent.Add(collectiveIdentifier);
                }
            }
            //Previous divisions
            {
                // Uses the same division rule on the previous file, so the was/is comparisons
                // weigh both files alike.
                var collectingLines = GetAllLinesForPreviousFile(ImportFileType.UserList);
                var collectiveIdentifiers = collectingLines
                    .GroupBy(obj => obj["Id_UG"])
                    .Where(group => group.Count() > 1 && group.GroupBy(item => item["Id_Abn"]).Count() > 1)
                    .Select(group => group.Key);
                foreach (var collectiveIdentifier in collectiveIdentifiers)
                {
                    divisionsPrevious.Add(collectiveIdentifier);
                }
            }
            // Built from the current file only, because HasOtherRegistration has to ask whether a
            // registration still exists after the import.
            currentNodeUsers = currentLines
                .GroupBy(obj => obj["Id_NO"])
                .ToDictionary(x => x.Key, x => new HashSet<string>(x.Select(line => line["Id_Abn"])));
        }
    }
}
