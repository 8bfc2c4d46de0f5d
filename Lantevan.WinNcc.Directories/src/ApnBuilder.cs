/*
 * Builds the list of role records for one network node from data that InitializeCommonData loads
 * once and keeps in fields, so InitializeCommonData must run before GetRecords. It loads the node
 * links, every node's task records plus three lists of task codes, the own network, the node
 * holding the NCC task and the policy-manager registration. GetRecords then gathers the node's own
 * roles with some codes remapped, copies of existing records under new task codes when a source
 * code is present, a coordinator record, policy-manager records and roles of linked nodes. A final
 * pass clears most additional properties. Every record built from raw values goes through one
 * static dictionary, so an equal record returns the instance stored first.
 */
namespace Lantevan.WinNcc.Directories
{
    using Unity;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using Stubs.SqlServer;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Transactions;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Directories.Data;
using Lantevan.WinNcc.Edm;

    public class ApnBuilder : DictionaryBuilderBase
    {
        /// <summary>
        /// Shared by all builders and all calls; GetOrAdd in CreateApnFromNode returns the instance
        /// already stored for a record equal under ApnRecord's own equality.
        /// </summary>
        private static readonly ConcurrentDictionary<ApnRecord, ApnRecord> hash = new ConcurrentDictionary<ApnRecord, ApnRecord>();
        private const int FakeCoordinatorHW500 = 107;
        private const int IgFirewallTypeD = 146;
        /// <summary>
        /// GetRecordForServerIpAddressRole picks this code or
        /// IpAddressServerWithOpenInternetFunction, depending on the OpenInternetServerSign
        /// property.
        /// </summary>
        private const int IpAddressServer = 26;
        private const int IpAddressServerWithOpenInternetFunction = 28;
        /// <summary>
        /// Maps each NodeID1 from the links procedure to the NodeID2 values found with it. It is
        /// null until InitializeCommonData runs, so GetRecords fails before that.
        /// </summary>
        private Dictionary<int, List<int>> linkedNodes;
        /// <summary>
        /// Maps each node id to its task records, in the order the procedure returned them.
        /// GetRoles and every GetAdditionalRecords overload that takes a node read this map.
        /// </summary>
        private Dictionary<int, List<ApnRecord>> linksToAppliedTasks;
        /// <summary>
        /// Stays null when no own network was found; GetRecords then skips the code-4 copies.
        /// </summary>
        private NetworkNode ncc;
        private Network network;
        /// <summary>
        /// Task codes whose roles on linked nodes are copied straight into a node's records, except
        /// codes 24, 4, 12 and 109.
        /// </summary>
        private List<int> notStandaloneTasks;
        /// <summary>
        /// Used three ways: as source codes for CoordinatorEndpoint copies, to decide whether a
        /// managed node gets code-128 records, and as source codes for code-128 copies of linked
        /// roles.
        /// </summary>
        private readonly List<int> endpointRolesWithoutOpenInternet = new List<int>
            {
                131, 132, 133, 134, 144
            };
        private NetworkNode policyManager;
        /// <summary>
        /// Set only when a policy-manager registration exists; each use in GetRecords checks
        /// policyManager for null first.
        /// </summary>
        private List<int> policyManagerManagedNodes;
        private List<int> serverVpnTasks;
        private List<int> vpnExceptServerVpnTasks;

        /// <summary>
        /// Requires InitializeCommonData to have run. Only the node's own roles are read or
        /// filtered here; new records are always clones or newly built records, so the cached lists
        /// are not reordered. Sections run in a fixed order, and the final loop changes codes and
        /// properties in place, so every derivation above sees the codes as loaded.
        /// </summary>
        public List<ApnRecord> GetRecords(NetworkNode node)
        {
            var records = new List<ApnRecord>();
            records.AddRange(GetAdditionalRecordsOfViPNetSecurityGateway(node));
            records.AddRange(GetAdditionalRecordsOfCoordinatorHW10(node));
            records.AddRange(GetAdditionalRecordsOfHW100C(node));
            records.AddRange(GetAdditionalRecordsOfHW100B(node));
            records.AddRange(GetAdditionalRecordsOfHW1000(node));
            records.AddRange(GetAdditionalRecordsOfHW2000(node));
            records.AddRange(GetAdditionalRecordsOfHWVA(node));
            records.AddRange(GetAdditionalRecordsOfViPNetFailover(node));
            records.AddRange(GetAdditionalRecordsOfCoordinatorEndpoint(node));
            // Code-24 roles are kept out of the direct copy; the later derivations call GetRoles
            // again without this filter and still see them.
            IEnumerable<ApnRecord> baseRoles = GetRoles(node.Id).Where(x => x.AppId != 24);
            foreach (ApnRecord role in baseRoles)
            {
                // Cloned so the code change below does not alter the cached record in
                // linksToAppliedTasks.
                ApnRecord newRole = role.Clone();
                // Only these three codes are remapped; any other code passes through unchanged.
                switch (newRole.AppId)
                {
                    case 77: // КМОБ.КМ.13
                        newRole.AppId = 64; // КМОБ.ЦТ.15.13
                        break;
                    case 120: // КМОБ.КН.13
                        newRole.AppId = 102; // КМОБ.ЦТ.15.15.4.13
                        break;
                    case 76: // КШ.13
                        newRole.AppId = 66; // КШ.ЦТ.15.13
                        break;
                }
                records.Add(newRole);
            }
            // добавляем роль "Сервер ip-адресов" рабочей станции dVPN 3.2 ЦТ для ViPNet (Cloud) HW500 Сервис
            records.AddRange(GetAdditionalRecords(GetRoles(node.Id), FakeCoordinatorHW500, new[] { (AppliedTaskNumber)108 }));

            // добавляем роль "Оборудование координатора (ГОСТ ВПН)" 
            records.AddRange(GetAdditionalRecords((AppliedTaskNumber)21, node, new[] { (AppliedTaskNumber)0 }));
            // добавляем роль "Сервер ip-адресов"
            records.AddRange(GetAdditionalRecords((AppliedTaskNumber)66, node, new[] { (AppliedTaskNumber)80 }));
            // добавляем роль "КШТ.Сервер ip-адресов"
            records.AddRange(GetAdditionalRecords((AppliedTaskNumber)72, node, new[] { (AppliedTaskNumber)80 }));
            // добавляем роль "СПВС.Сервер ip-адресов"
            records.AddRange(GetAdditionalRecords((AppliedTaskNumber)5, node, new[] { (AppliedTaskNumber)80 }));
            // добавляем роль "ПК Сервер ip-адресов"
            records.AddRange(GetAdditionalRecords((AppliedTaskNumber)0, node, new[] { (AppliedTaskNumber)80 }));
            // добавляем роль "ЦУС.ПК.24"
            if (ncc != null)
            {
                // Copies the NCC node's code-4 records into this node's list, so every node built
                // gets the same copies.
                records.AddRange(GetAdditionalRecords((AppliedTaskNumber)4, ncc, new[] { (AppliedTaskNumber)4 }));
            }
            // если узел тип рабочей станции то добавляем также роль
            // роль "Узел со шлюзом"
            Coordinator coordinatorOfNode = null;
            // Only workstations and endpoints supply a coordinator; for any other node type
            // coordinatorOfNode stays null and no coordinator record is added.
            if (node.IsType<Workstation>())
            {
                coordinatorOfNode = ((Workstation)node).Coordinator;
            }
            // если узел тип Endpoint
            if (node.IsType<Endpoint>())
            {
                coordinatorOfNode = ((Endpoint)node).Coordinator;
            }
            if (coordinatorOfNode != null && network != null)
            {
                // Built with code 0, number on coordinator 0 and no property; both character
                // arguments are null, so AppPrivL becomes ' '. It is marked as an own-network
                // record and stored through the shared dictionary.
                ApnRecord nodeWithCoordinator = CreateApnFromNode(coordinatorOfNode.Id, coordinatorOfNode.Name, network.Number, coordinatorOfNode.InnerNetworkIdentifier, coordinatorOfNode.NumberInsideNetwork, 0, 0, null, null, null, true);
                records.Add(nodeWithCoordinator);
            }

            // Own roles whose code the procedure listed as server VPN tasks; the lookup needs
            // serverVpnTasks, which InitializeCommonData fills.
            IEnumerable<ApnRecord> serverVpnRecords = GetRoles(node.Id).Where(x => serverVpnTasks.Contains(x.AppId));
            // With the default flag, a code-24 role with a non-blank privilege also yields a
            // code-23 copy.
            AddRecordsForVpnCoorinatorRole(serverVpnRecords, records);

            // добавляем "СК-ВПН.Правило IP" если есть роль вычисленная ранее в linksToAppliedTasks
            records.AddRange(GetAdditionalRecords((AppliedTaskNumber)23, node, vpnExceptServerVpnTasks));

            // добавляем роль "Тип ПЗМ = ПЗМ для Ig" если есть роль вычисленная ранее в linksToAppliedTasks
            records.AddRange(GetAdditionalRecords(IgFirewallTypeD, node, record => HasIgFirewallTypeD(record)));

            // если узел является политикоуправителем добавляем по роли для каждого управляемого узла
            if (policyManager != null && policyManager.Id == node.Id)
            {
                // For each managed node, every role gives a code-12 copy with blank privilege and
                // no property. Example: a managed node with 3 roles, one of code 131, gives 3
                // code-12 records and, through the check below, 3 code-128 records.
                foreach (ApnRecord role in policyManagerManagedNodes.SelectMany(x => GetRoles(x)))
                {
                    ApnRecord dsupRole = role.Clone();
                    dsupRole.AppPrivL = ' ';
                    dsupRole.AdditionalProperty = null;
                    dsupRole.AppId = 12;
                    records.Add(dsupRole);
                    // role.Id is the managed node's id, since records store the node id in Id; the
                    // check runs again for each of that node's roles.
                    if (GetRoles(role.Id).Any(x => this.endpointRolesWithoutOpenInternet.Contains(x.AppId)))
                    {
                        ApnRecord hostSpotRole = role.Clone();
                        hostSpotRole.AppPrivL = ' ';
                        hostSpotRole.AdditionalProperty = null;
                        hostSpotRole.AppId = 128;
                        records.Add(hostSpotRole);
                    }
                }
            }

            // если узел управляемый для политикоуправителя надо добавить роль dsup для каждого управляемого узла
            if (policyManager != null && policyManagerManagedNodes.Contains(node.Id))
            {
                // SingleOrDefault throws if the policy manager has more than one code-12 record;
                // with none, nothing is added.
                ApnRecord policyManagerRole = GetRoles(policyManager.Id).SingleOrDefault(x => x.AppId == 12);
                if (policyManagerRole != null)
                {
                    ApnRecord clonedRole = policyManagerRole.Clone();
                    clonedRole.AppPrivL = ' ';
                    clonedRole.AdditionalProperty = null;
                    clonedRole.AppId = 12;
                    records.Add(clonedRole);
                }
            }

            // добавляем роли напрямую подчиненных узел  по ссылкам EntityLink и EndpointLink
            List<ApnRecord> linkedRoles = GetLinkedNodes(node.Id).SelectMany(GetRoles).ToList();
            // Keeps linked roles whose code is in notStandaloneTasks, drops four codes and clones
            // the rest so later changes leave the cache alone. Because the query is lazy, it runs
            // when AddRange enumerates it.
            IEnumerable<ApnRecord> standaloneRoles =
                linkedRoles.Where(x => notStandaloneTasks.Contains(x.AppId))
                        .Where(x => x.AppId != 24 && x.AppId != 4 && x.AppId != 12 && x.AppId != 109)
                        .Select(x => x.Clone());
            records.AddRange(standaloneRoles);
            // Linked roles whose code is in vpnExceptServerVpnTasks are copied as code 23; the
            // next line copies endpoint roles without open internet as code 128.
            records.AddRange(GetAdditionalRecords(linkedRoles, 23, vpnExceptServerVpnTasks));
            records.AddRange(GetAdditionalRecords(linkedRoles, 128, this.endpointRolesWithoutOpenInternet));

            IEnumerable<ApnRecord> linkedServerVpnRecords = linkedRoles.Where(x => serverVpnTasks.Contains(x.AppId));
            // The flag is false, so linked code-24 roles give only the server-address record and
            // no code-23 copy.
            AddRecordsForVpnCoorinatorRole(linkedServerVpnRecords, records, false);

            // Each linked role with code 80 is copied once under each of the three target codes.
            records.AddRange(GetAdditionalRecords(linkedRoles, 72, new[] { (AppliedTaskNumber)80 }));
            records.AddRange(GetAdditionalRecords(linkedRoles, 5, new[] { (AppliedTaskNumber)80 }));
            records.AddRange(GetAdditionalRecords(linkedRoles, 0, new[] { (AppliedTaskNumber)80 }));

            // Runs last, after all derivations. The property survives only on codes 44 and 50, so
            // a server-address record built with an open-internet property loses it here unless
            // its code is 44 or 50. Code 109 becomes 37 only now; linked code-109 roles were
            // already dropped at the standalone step.
            foreach (var role in records)
            {
                    // Замена additionalProperty на null, при исключении "СПВС: Адреса компьютеров сети"
                    // И "Сервер ip-адресов для узлов использующих OpenInternet"
                    if (role.AppId != 44 && role.AppId != 50)
                    {
                        role.AdditionalProperty = null;
                    }
                    if (role.AppId == 109)
                    {
                        role.AppId = 37;
                    }
            }

            return records;
        }

        /// <summary>
        /// Each input record adds one server-address record to result. When needAddIpLir is true, a
        /// code-24 record with a non-blank privilege also adds a code-23 clone. Example: code 24
        /// with privilege 'A' gives code 26 or 28 with privilege ' ', plus code 23 with 'A'.
        /// </summary>
        private static void AddRecordsForVpnCoorinatorRole(IEnumerable<ApnRecord> serverVpnRecords,
            List<ApnRecord> result, bool needAddIpLir = true)
        {
            foreach (ApnRecord record in serverVpnRecords)
            {
                ApnRecord recordForServerIpAddressRole = GetRecordForServerIpAddressRole(record);
                result.Add(recordForServerIpAddressRole);

                // The character is turned into a string so that a blank privilege ' ' counts as
                // whitespace and is skipped.
                if (!String.IsNullOrWhiteSpace(record.AppPrivL.ToString()) && record.AppId == 24)
                {
                    if (needAddIpLir)
                    {
                        ApnRecord ipLir = record.Clone();
                        ipLir.AppId = 23;
                        result.Add(ipLir);
                    }
                }
            }
        }

        /// <summary>
        /// Works on a clone: code 28 when the OpenInternetServerSign property has value "H",
        /// otherwise code 26. A code-24 source also has its privilege cleared to ' '.
        /// </summary>
        private static ApnRecord GetRecordForServerIpAddressRole(ApnRecord record)
        {
            ApnRecord ipAddressServerRole = record.Clone();
            if (ipAddressServerRole.HasProperty(AppliedTaskRegistrationPropertyName.OpenInternetServerSign, "H"))
            {
                ipAddressServerRole.AppId = IpAddressServerWithOpenInternetFunction;
            }
            else
            {
                ipAddressServerRole.AppId = IpAddressServer;
            }
            if (record.AppId == 24)
            {
                ipAddressServerRole.AppPrivL = ' ';
            }
            return ipAddressServerRole;
        }

        /// <summary>
        /// Compares the property value with the enum member's name as text, so the stored value
        /// must spell that name.
        /// </summary>
        private static bool HasIgFirewallTypeD(ApnRecord record)
        {
            return record.HasProperty(AppliedTaskRegistrationPropertyName.IgFirewallType,
                                      IgFirewallType.FirewallTypeD.ToString());
        }

        /// <summary>
        /// The node's number inside the network goes to ServerId and the number on the coordinator
        /// to OnServerId. The special symbol wins over the permission level, and ' ' is used when
        /// both are null. Example: level 'B', symbol null gives 'B'; level 'B', symbol 'X' gives
        /// 'X'.
        /// </summary>
        private ApnRecord CreateApnFromNode(int nodeId, string nodeName, int networkNumber, int innerNetworkId,
                                            int numberInsideNetwork, int numberOnCoordinator, int taskCode,
                                            char? permissionLevel, char? specialSymbol,
                                            ApnAdditionalProperty additionalProperty, bool isOwnNetwork)
        {
            var role = new ApnRecord
                {
                    Id = nodeId,
                    Name = nodeName,
                    NetworkId = networkNumber,
                    InsideNetworkId = innerNetworkId,
                    OnServerId = numberOnCoordinator,
                    ServerId = numberInsideNetwork,
                    AppId = taskCode,
                    AppPrivL = specialSymbol ?? (permissionLevel ?? ' '),
                    AdditionalProperty = additionalProperty,
                    IsOwnNetworkRecord = isOwnNetwork
                };
            // If an equal record is already stored, it is returned and the new object is
            // discarded; otherwise the new one is stored and returned.
            return hash.GetOrAdd(role, i => i);
        }

        /// <summary>
        /// Converts the enum source codes to ints and forwards to the node-based list overload.
        /// </summary>
        private IEnumerable<ApnRecord> GetAdditionalRecords(AppliedTaskNumber roleToAdd, NetworkNode node,
                                                            params AppliedTaskNumber[] rolesToSearch)
        {
            return GetAdditionalRecords(roleToAdd, node,
                                        rolesToSearch.Select(x => (int)x).ToList());
        }

        /// <summary>
        /// A node with no loaded records yields an empty list instead of failing on the dictionary
        /// lookup.
        /// </summary>
        private IEnumerable<ApnRecord> GetAdditionalRecords(AppliedTaskNumber roleToAdd, NetworkNode node,
                                                            List<int> rolesToSearch)
        {
            if (!linksToAppliedTasks.ContainsKey(node.Id))
            {
                return new List<ApnRecord>();
            }
            return GetAdditionalRecords(linksToAppliedTasks[node.Id], (int)roleToAdd, rolesToSearch);
        }

        /// <summary>
        /// Same empty-result guard as above, but matching records by a predicate instead of a code
        /// list.
        /// </summary>
        private IEnumerable<ApnRecord> GetAdditionalRecords(int roleToAdd, NetworkNode node, Func<ApnRecord, bool> condition)
        {
            if (!linksToAppliedTasks.ContainsKey(node.Id))
            {
                return new List<ApnRecord>();
            }
            return GetAdditionalRecords(linksToAppliedTasks[node.Id], roleToAdd, condition);
        }

        /// <summary>
        /// Lazy iterator: nothing runs until the caller enumerates it. Each matching record is
        /// cloned and given roleToAdd, in source order, so a node with two matching records gets
        /// two copies.
        /// </summary>
        private IEnumerable<ApnRecord> GetAdditionalRecords(List<ApnRecord> recordsToSearchIn, int roleToAdd, Func<ApnRecord, bool> condition)
        {
            foreach (ApnRecord record in recordsToSearchIn.Where(x => condition(x)))
            {
                ApnRecord newRecord = record.Clone();
                newRecord.AppId = roleToAdd;
                yield return newRecord;
            }
        }

        /// <summary>
        /// The next three overloads only convert enum codes to an int list and end in the predicate
        /// overload above.
        /// </summary>
        private IEnumerable<ApnRecord> GetAdditionalRecords(
            List<ApnRecord> recordsToSearchIn, AppliedTaskNumber roleToAdd, params AppliedTaskNumber[] rolesToSearch)
        {
            return GetAdditionalRecords(recordsToSearchIn, (int)roleToAdd, rolesToSearch.Select(x => (int)x).ToList());
        }

        private IEnumerable<ApnRecord> GetAdditionalRecords(List<ApnRecord> recordsToSearchIn, int roleToAdd,
                                                            params AppliedTaskNumber[] rolesToSearch)
        {
            return GetAdditionalRecords(recordsToSearchIn, roleToAdd,
                                        rolesToSearch.Select(x => (int)x).ToList());
        }

        private IEnumerable<ApnRecord> GetAdditionalRecords(List<ApnRecord> recordsToSearchIn, int roleToAdd,
                                                            List<int> rolesToSearch)
        {
            // Matching is by membership of the record's code in rolesToSearch; an empty list
            // matches nothing.
            return GetAdditionalRecords(recordsToSearchIn, roleToAdd, record => rolesToSearch.Contains(record.AppId));
        }

        /// <summary>
        /// Each GetAdditionalRecordsOf helper from here on copies the node's records whose code is
        /// in a fixed source set under one target code.
        /// </summary>
        private IEnumerable<ApnRecord> GetAdditionalRecordsOfCoordinatorEndpoint(NetworkNode node)
        {
            return GetAdditionalRecords(AppliedTaskNumber.CoordinatorEndpoint, node, this.endpointRolesWithoutOpenInternet);
        }

        private IEnumerable<ApnRecord> GetAdditionalRecordsOfCoordinatorHW10(NetworkNode node)
        {
            return GetAdditionalRecords(AppliedTaskNumber.CoordinatorHW10, node, new[] { AppliedTaskNumber.CoordinatorHW10VSG });
        }

        private IEnumerable<ApnRecord> GetAdditionalRecordsOfHW1000(NetworkNode node)
        {
            return GetAdditionalRecords(AppliedTaskNumber.HW1000, node, new[] { AppliedTaskNumber.HW1000V3, AppliedTaskNumber.CoordinatorVA1000 });
        }

        private IEnumerable<ApnRecord> GetAdditionalRecordsOfHW100B(NetworkNode node)
        {
            return GetAdditionalRecords(AppliedTaskNumber.HW100B, node, new[] { AppliedTaskNumber.HW100V3 });
        }

        private IEnumerable<ApnRecord> GetAdditionalRecordsOfHW100C(NetworkNode node)
        {
            return GetAdditionalRecords(AppliedTaskNumber.HW100C, node, new[] { AppliedTaskNumber.V4NetCipherOnNode, AppliedTaskNumber.CoordinatorVA100 });
        }

        private IEnumerable<ApnRecord> GetAdditionalRecordsOfHW2000(NetworkNode node)
        {
            return GetAdditionalRecords(AppliedTaskNumber.HW2000, node, new[] { AppliedTaskNumber.HW2000V3_D, AppliedTaskNumber.CoordinatorVA2000 });
        }

        private IEnumerable<ApnRecord> GetAdditionalRecordsOfHWVA(NetworkNode node)
        {
            return GetAdditionalRecords(AppliedTaskNumber.CoordinatorHWVA, node, new[] { AppliedTaskNumber.CoordinatorVA100, AppliedTaskNumber.CoordinatorVA1000, AppliedTaskNumber.CoordinatorVA2000, AppliedTaskNumber.CoordinatorVA500 });
        }

        private IEnumerable<ApnRecord> GetAdditionalRecordsOfViPNetFailover(NetworkNode node)
        {
            return GetAdditionalRecords(AppliedTaskNumber.ViPNetFailover, node, new[] { AppliedTaskNumber.ViPNetFailover100, AppliedTaskNumber.ViPNetFailover1000, AppliedTaskNumber.ViPNetFailover2000 });
        }

        private IEnumerable<ApnRecord> GetAdditionalRecordsOfViPNetSecurityGateway(NetworkNode node)
        {
            return GetAdditionalRecords(AppliedTaskNumber.ViPNetSecurityGateway, node, new[]
                {
                    AppliedTaskNumber.CoordinatorHW10VSG, AppliedTaskNumber.CoordinatorHW100Disk1VSG, AppliedTaskNumber.CoordinatorHW2000VSG,
                    AppliedTaskNumber.CoordinatorHW1000VSG, AppliedTaskNumber.PrvSwitchHW2000V3_D, AppliedTaskNumber.PrvSwitchHW1000V3,
                    AppliedTaskNumber.PrvSwitchHW100V3, AppliedTaskNumber.FailoverService, AppliedTaskNumber.CoordinatorVA500
                });
        }

        /// <summary>
        /// Returns the stored list itself rather than a copy; a node without links gets a new empty
        /// list.
        /// </summary>
        private List<int> GetLinkedNodes(int nodeId)
        {
            if (!linkedNodes.ContainsKey(nodeId))
            {
                return new List<int>();
            }
            return linkedNodes[nodeId];
        }

        /// <summary>
        /// Groups rows by NodeID1 in read order; links are kept one way and duplicate rows give
        /// duplicate ids.
        /// </summary>
        private Dictionary<int, List<int>> GetLinkedNodes(IEnumerable<int> targetNodes)
        {
            var result = new Dictionary<int, List<int>>();
            using (var reader = CreateReader("[Dictionary].[usp_GetLinkedNetworkNodesForApn]", targetNodes, "@NodeList"))
            {
                int linkedNodeId1Ix = reader.GetOrdinal("NodeID1");
                int linkedNodeId2Ix = reader.GetOrdinal("NodeID2");
                while (reader.Read())
                {
                    int id1 = reader.GetInt32(linkedNodeId1Ix);
                    int id2 = reader.GetInt32(linkedNodeId2Ix);
                    if (result.ContainsKey(id1))
                    {
                        result[id1].Add(id2);
                    }
                    else
                    {
                        result.Add(id1, new List<int> { id2 });
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reads four result sets in a fixed order: task records per node, then server VPN codes,
        /// codes not copied alone, and VPN codes other than server VPN. Each later set is taken
        /// from its first column, so the procedure's result-set order must match this sequence.
        /// </summary>
        private Dictionary<int, List<ApnRecord>> GetLinksToAppliedTasks(out List<int> serverVpnTasks,
                                                                        out List<int> notStandaloneTasks,
                                                                        out List<int> vpnExceptServerVpnTasks)
        {
            var result = new Dictionary<int, List<ApnRecord>>();
            serverVpnTasks = new List<int>();
            notStandaloneTasks = new List<int>();
            vpnExceptServerVpnTasks = new List<int>();
            using (
                var reader = new Reader("[Dictionary].[usp_FillAuxiliaryTablesForApnDictionary]",
                                        new SqlParameter[0]))
            {
                int idIx = reader.GetOrdinal("NodeId");
                int nameIx = reader.GetOrdinal("NodeName");
                int networkNumberIx = reader.GetOrdinal("NetworkNumber");
                int innerNetworkIdIx = reader.GetOrdinal("InnerNetworkId");
                int numberInsideNetworkIx = reader.GetOrdinal("NumberInsideNetwork");
                int numberOnCoordinatorIx = reader.GetOrdinal("NumberOnCoordinator");
                int taskCodeIx = reader.GetOrdinal("TaskCode");
                int permissionLevelIx = reader.GetOrdinal("PermissionLevel");
                int specialSymbolIx = reader.GetOrdinal("SpecialSymbol");
                int additionalPropertyIx = reader.GetOrdinal("AdditionalProperty");
                int isOwnNetworkIx = reader.GetOrdinal("IsOwnNetwork");
                int appliedTaskRegistrationPropertyNameIx = reader.GetOrdinal("PropertyId");

                while (reader.Read())
                {
                    int id = reader.GetInt32(idIx);
                    // Interning makes repeated node names and values across many rows share one
                    // string instance.
                    string name = string.Intern(reader.GetString(nameIx));
                    int networkNumber = reader.GetInt32(networkNumberIx);
                    int innerNetworkId = reader.GetInt32(innerNetworkIdIx);
                    int numberInsideNetwork = reader.GetInt32(numberInsideNetworkIx);
                    int numberOnCoordinator = reader.GetInt32(numberOnCoordinatorIx);
                    int taskCode = reader.GetInt32(taskCodeIx);
                    char? permissionLevel = null;
                    if (!reader.IsDBNull(permissionLevelIx))
                    {
                        // Only the first character of the permission level is kept; an empty
                        // string would throw here.
                        permissionLevel = reader.GetString(permissionLevelIx)[0];
                    }
                    char? specialSymbol = null;
                    if (!reader.IsDBNull(specialSymbolIx))
                    {
                        specialSymbol = string.Intern(reader.GetString(specialSymbolIx))[0];
                    }
                    ApnAdditionalProperty additionalProperty = null;
                    if (!reader.IsDBNull(additionalPropertyIx))
                    {
                        string apnName = string.Intern(reader.GetString(additionalPropertyIx));
                        var propertyName =
                            (AppliedTaskRegistrationPropertyName)
                            reader.GetInt32(appliedTaskRegistrationPropertyNameIx);
                        additionalProperty = new ApnAdditionalProperty(apnName, propertyName);
                    }
                    var isOwnNetwork = reader.GetBoolean(isOwnNetworkIx);

                    ApnRecord apnRecord = CreateApnFromNode(id, name, networkNumber, innerNetworkId,
                                                            numberInsideNetwork, numberOnCoordinator, taskCode,
                                                            permissionLevel, specialSymbol, additionalProperty,
                                                            isOwnNetwork);
                    // Records are grouped by node id in read order, which later copies keep.
                    if (result.ContainsKey(id))
                    {
                        result[id].Add(apnRecord);
                    }
                    else
                    {
                        result.Add(id, new List<ApnRecord> { apnRecord });
                    }
                }
                // Moves to the second result set; without each NextResult the loops would keep
                // reading the previous set.
                reader.NextResult();
                while (reader.Read())
                {
                    serverVpnTasks.Add(reader.GetInt32(0));
                }
                reader.NextResult();
                while (reader.Read())
                {
                    notStandaloneTasks.Add(reader.GetInt32(0));
                }
                reader.NextResult();
                while (reader.Read())
                {
                    vpnExceptServerVpnTasks.Add(reader.GetInt32(0));
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the cached list itself; callers clone any record before changing it.
        /// </summary>
        private List<ApnRecord> GetRoles(int nodeId)
        {
            if (!linksToAppliedTasks.ContainsKey(nodeId))
            {
                return new List<ApnRecord>();
            }
            return linksToAppliedTasks[nodeId];
        }

        /// <summary>
        /// Loads the links for the target nodes, then the task records for all nodes, then, in a
        /// new read-uncommitted transaction, the own network, the NCC node and the policy-manager
        /// registration. GetRecords relies on all of these fields.
        /// </summary>
        public void InitializeCommonData(IEnumerable<int> targetNodes)
        {
            linkedNodes = GetLinkedNodes(targetNodes);

            linksToAppliedTasks = GetLinksToAppliedTasks(out serverVpnTasks,
                                                         out notStandaloneTasks,
                                                         out vpnExceptServerVpnTasks);

            var transactionOptions = new TransactionOptions();
            // RequiresNew keeps these reads out of any ambient transaction, and ReadUncommitted
            // lets them read data that other transactions have not yet committed.
            transactionOptions.IsolationLevel = IsolationLevel.ReadUncommitted;
            using (var transactionScopeDecorator
                = new TransactionScopeDecorator(TransactionScopeOption.RequiresNew, transactionOptions))
            using (var repository = new EntityRepository(new UnitOfWork()))
            {
                this.network = repository.GetOwnNetwork();
                // Требование №57437
                if (this.network != null)
                {
                    // The NCC node is looked up only when an own network exists; otherwise ncc
                    // keeps its previous value.
                    this.ncc = repository.GetNodeWithNccTask(network.Number);
                }
                // Selects registrations of the policy-manager task.
                var query = new QueryObject(DomainModel.AppliedTaskRegistration)
                {
                    Filters =
                    {
                        ["AppliedTaskCode"] = AppliedTaskNumber.PolicyManager
                    }
                };
                // SingleOrDefault throws if more than one policy-manager registration exists.
                AppliedTaskRegistration aplayingPolicyManager =
                    repository.GetEntityObjectsByQuery<AppliedTaskRegistration>(query)
                              .SingleOrDefault();
                // With no registration, policyManager and its managed list keep whatever they held
                // before.
                if (aplayingPolicyManager != null)
                {
                    policyManager = aplayingPolicyManager.NetworkNode;
                    policyManagerManagedNodes = aplayingPolicyManager.PolicyManagerManagedNetworkNodes
                            .Select(x => x.Id)
                            .ToList();
                }
                // Completes the scope so it commits instead of rolling back when it is disposed.
                transactionScopeDecorator.Complete();
            }
        }

        
    }
}
