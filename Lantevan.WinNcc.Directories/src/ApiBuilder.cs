/*
 * Builds, for each network node, the list of section/key/value records that make up an API text
 * dictionary. InitializeCommonData must run first. It runs one stored procedure for all target
 * nodes and reads its four result sets into per-instance caches: the applied tasks registered on
 * each node with their properties and expiry, the terminal settings XML for each node,
 * applied-task names with used counts, and node types. It also loads the security settings.
 * GetRecords then reads one node's cached entry and appends categories in a fixed order:
 * registration center, monitoring, terminal, communication, security, then common.
 */
using System;
using System.Collections.Generic;
using Stubs.SqlServer;
using System.Linq;
using System.Reflection;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Settings;
using Lantevan.WinNcc.Contracts.Terminal;
using Lantevan.WinNcc.Directories.Data;
using Lantevan.WinNcc.Directories.DataFormation;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.Directories
{
    /// <summary>
    /// Nothing clears the caches, so they hold every node loaded by earlier InitializeCommonData
    /// calls on the same instance.
    /// </summary>
    public class ApiBuilder : DictionaryBuilderBase
    {
        /// <summary>
        /// Section names are passed as the first ApiRecord argument, and each category method
        /// writes under one of them.
        /// </summary>
        private const string CommonSectionName = "common";
        private const string CommunicationSectionName = "Communication";
        private const string MonitoringSectionName = "Monitoring";
        private const string RegCenterSectionName = "Reg Center";
        private const string SecuritySectionName = "Security";
        private readonly ILicenseContainer licenseContainer;
        private ApiTxtSecuritySettings apiTxtSecuritySettings;
        private readonly string allowSavePassword = "AllowSavePassword";
        /// <summary>
        /// Keyed by applied task code, this holds the task name and used count from the third
        /// result set. It is shared by all nodes, not kept per node.
        /// </summary>
        private readonly Dictionary<AppliedTaskNumber, Tuple<string, int>> appliedTasksForDictionaries =
            new Dictionary<AppliedTaskNumber, Tuple<string, int>>();
        /// <summary>
        /// Per-node data from the first and fourth result sets. GetRecords indexes it directly, so
        /// an id that was never loaded throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<int, ApiTxtData> cache = new Dictionary<int, ApiTxtData>();
        /// <summary>
        /// Terminal settings XML per node from the second result set. A node without an entry gets
        /// a fresh wrapper in AddViPNetTerminalRecords.
        /// </summary>
        private readonly Dictionary<int, string> configSettings = new Dictionary<int, string>();
        private readonly string defaultStatusWindowsFirewall = "DefaultStatusWindowsFirewall";
        private readonly string defaultValueSavePassword = "DefaultValueSavePassword";
        private readonly string encryptionAlgorithm = "EncryptionAlgorithm";
        public ApiBuilder(ILicenseContainer licenseContainer)
        {
            this.licenseContainer = licenseContainer;
        }
        public List<ApiRecord> GetRecords(int nodeId)
        {
            var records = new List<ApiRecord>();

            // Requires InitializeCommonData to have loaded this node; the indexer throws
            // otherwise.
            var data = this.cache[nodeId];
            // The call order here is the order of categories in the result. A node that is only in
            // the node-type result set has no tasks, so it yields just the encryption record and
            // the common firewall record.
            this.AddRegistrationCenterRecords(data, records);
            this.AddStatewatcherRecords(data, records);
            this.AddViPNetTerminalRecords(nodeId, data, records);
            this.AddCommunicationApiRecords(data, records);
            this.AddSecurityRecords(data, records);
            // Common records do not depend on the node, so every node gets the same firewall
            // record last.
            this.AddCommonRecords(records);
            return records;
        }
        public void InitializeCommonData(IEnumerable<int> targetNodes)
        {
            var networkNodesIdsParameter = this.CreateParameter("@NetworkNodeIds", targetNodes);
            // The procedure receives this fixed set of task codes. Whatever rows it returns in the
            // third result set become appliedTasksForDictionaries.
            var appliedTasksForDictionaryParameter = this.CreateParameter("@AppliedTasksForDictionary", new[]
                {
                    (int)AppliedTaskNumber.RC,
                    (int)AppliedTaskNumber.CommunicationManager,
                    (int)AppliedTaskNumber.ChatAndFileExchange,
                    (int)AppliedTaskNumber.FileExchange
                });
            // The reader is disposed when this block ends, so ExecuteCommand must consume all four
            // result sets inside it.
            using (var reader = new Reader("[Ncc].[usp_GetDataForApiTxt]", networkNodesIdsParameter, appliedTasksForDictionaryParameter))
            {
                this.ExecuteCommand(reader);
            }

            var settingsManager = ServiceLocator.Current.Resolve<ISettingsManager>();
            // If LoadSettings returns null or another type, "as" yields null and a default section
            // is used. apiTxtSecuritySettings is therefore never null after this method, which
            // GetSecuritySettingsCategory and GetCommonSettingsCategory rely on.
            var args = settingsManager.LoadSettings(SettingsType.Security) as SecuritySettingsSection ?? new SecuritySettingsSection();
            this.apiTxtSecuritySettings = new ApiTxtSecuritySettings(args);
        }
        private void AddCommonRecords(List<ApiRecord> records)
        {
            records.AddRange(GetCommonSettingsCategory());
        }
        private void AddCommunicationApiRecords(ApiTxtData data, List<ApiRecord> records)
        {
            // The trigger is ChatAndFileExchange or Messenger, but the emitted values come from
            // the Communication task's properties, or fall back to "false".
            if (data.AppliedTasksRegisteredOnNode.ContainsKey(AppliedTaskNumber.ChatAndFileExchange) ||
                data.AppliedTasksRegisteredOnNode.ContainsKey(AppliedTaskNumber.Messenger))
            {
                records.AddRange(GetCommunicationApiCategory(data));
            }
        }
        private void AddRegistrationCenterRecords(ApiTxtData data, List<ApiRecord> records)
        {
            // AppTask entries are emitted only for nodes with RC registered, and then every
            // licensed task from the shared dictionary is listed.
            if (data.AppliedTasksRegisteredOnNode.ContainsKey(AppliedTaskNumber.RC))
            {
                records.AddRange(GetRegCenterCategory(data.AppliedTasksRegisteredOnNode[AppliedTaskNumber.RC].Properties));
                records.AddRange(this.GetAppliedTasksInformationCategory());
            }
        }
        private void AddSecurityRecords(ApiTxtData data, List<ApiRecord> records)
        {
            records.AddRange(GetSecuritySettingsCategory(data));
        }
        private void AddStatewatcherRecords(ApiTxtData data, List<ApiRecord> records)
        {
            // Each of these four tasks registered on the node adds its own Monitoring block. A
            // node with two of them therefore gets the MonitoringNodes and MonitoringChildren keys
            // twice.
            AppliedTaskNumber[] securityWatchingAppliedTasks = new[]
                {
                    AppliedTaskNumber.StateWatcher,
                    AppliedTaskNumber.StateWatcherServer,
                    AppliedTaskNumber.StateWatcherConsole,
                    AppliedTaskNumber.StateWatcherAgent
                };
            foreach (AppliedTaskNumber appliedTaskNumber in securityWatchingAppliedTasks)
            {
                if (data.AppliedTasksRegisteredOnNode.ContainsKey(appliedTaskNumber))
                {
                    var props = data.AppliedTasksRegisteredOnNode[appliedTaskNumber];
                    if (props.ExpirationDate.HasValue)
                    {
                        // The format gives a zero-padded day and month and a four-digit year,
                        // separated by dots.
                        records.Add(new ApiRecord(ApiBuilder.MonitoringSectionName, "MonitoringFinalDate", props.ExpirationDate.Value.ToString("dd.MM.yyyy")));
                    }

                    records.AddRange(this.GetMonitoringCategory(props.Properties));
                }
            }
        }
        private void AddViPNetTerminalRecords(int nodeId, ApiTxtData data, List<ApiRecord> records)
        {
            if (data.AppliedTasksRegisteredOnNode.ContainsKey(AppliedTaskNumber.VipNetTerminal))
            {
                // If the node has no stored XML, the default wrapper's settings are emitted
                // instead, so a terminal node still gets Terminal records.
                var wrapper = this.configSettings.ContainsKey(nodeId)
                    ? TerminalWrapper.CreateFromXml(this.configSettings[nodeId])
                    : TerminalWrapper.CreateNewWrapper();
                records.AddRange(this.GetApiRecordsFromTerminalSettings(wrapper));
            }
        }
        private void ExecuteCommand(Reader reader)
        {
            // Column ordinals are resolved once per result set, and each result set has its own
            // column layout. The names must match the procedure's columns exactly, including
            // "IsWinRegistartion".
            var nodeIdColumn = reader.GetOrdinal("NodeId");
            var appliedTaskNumberColumn = reader.GetOrdinal("Code");
            var appliedTaskRegistrationPropertyNameIdColumn = reader.GetOrdinal("AppliedTaskRegistrationPropertyNameId");
            var valueColumn = reader.GetOrdinal("Value");
            var expirationDateColumn = reader.GetOrdinal("ExpirationDate");
            var isWinRegistrationColumn = reader.GetOrdinal("IsWinRegistartion");
            while (reader.Read())
            {
                var nodeId = reader.GetInt32(nodeIdColumn);
                var appliedTaskNumber = (AppliedTaskNumber)reader.GetInt32(appliedTaskNumberColumn);
                // A null property id means the row only registers the task. It still creates the
                // node and task entries below but adds no property.
                var appliedTaskRegistrationPropertyNameId = !(reader[appliedTaskRegistrationPropertyNameIdColumn] is DBNull)
                    ? new int?(reader.GetInt32(appliedTaskRegistrationPropertyNameIdColumn))
                    : null;
                // A null value becomes an empty string, so properties never hold null from the
                // database.
                var value = reader[valueColumn] is DBNull ? string.Empty : reader.GetString(valueColumn);
                // This column is read without a DBNull check, so every row must carry a date.
                var expirationDate = reader.GetDateTime(expirationDateColumn);
                var isWinRegistration = reader.GetBoolean(isWinRegistrationColumn);
                // A node can span many rows (one per task property), so its entry is created only
                // on the first row.
                if (!this.cache.ContainsKey(nodeId))
                {
                    var newItem = new ApiTxtData { NodeId = nodeId };
                    this.cache.Add(nodeId, newItem);
                }

                // The first row for a node and task pair fixes the expiration date, and later rows
                // only add properties. The win-registration flag is ORed in per new task, so it
                // stays true once any task on the node has it.
                if (!this.cache[nodeId].AppliedTasksRegisteredOnNode.ContainsKey(appliedTaskNumber))
                {
                    var appliedTaskRegistrationProperties = new ApiTxtData.AppliedTaskRegistrationProperties
                    {
                        ExpirationDate = expirationDate
                    };
                    this.cache[nodeId].AppliedTasksRegisteredOnNode.Add(appliedTaskNumber, appliedTaskRegistrationProperties);
                    this.cache[nodeId].IsWinAppliedTaskGroupRegistration |= isWinRegistration;
                }

                if (appliedTaskRegistrationPropertyNameId.HasValue)
                {
                    // Dictionary.Add throws ArgumentException if the same property id repeats for
                    // one node and task pair.
                    this.cache[nodeId].AppliedTasksRegisteredOnNode[appliedTaskNumber].Properties.Add((AppliedTaskRegistrationPropertyName)appliedTaskRegistrationPropertyNameId.Value, value);
                }
            }

            // The second result set holds terminal settings. If a node appears more than once, the
            // first row wins.
            reader.NextResult();
            var nodeIdColumnConfig = reader.GetOrdinal("NodeId");
            var settingColumnConfig = reader.GetOrdinal("Settings");
            while (reader.Read())
            {
                var nodeId = reader.GetInt32(nodeIdColumnConfig);
                if (!this.configSettings.ContainsKey(nodeId))
                {
                    this.configSettings.Add(nodeId, reader.GetString(settingColumnConfig));
                }
            }

            // The third result set holds task names and used counts. The first row per task code
            // wins.
            reader.NextResult();
            var appliedTaskNumberColumnDictionaries = reader.GetOrdinal("Code");
            var appliedTaskNameColumnDictionaries = reader.GetOrdinal("Name");
            var usedCountColumnDictionaries = reader.GetOrdinal("UsedCount");
            while (reader.Read())
            {
                var appliedTaskNumber = (AppliedTaskNumber)reader.GetInt32(appliedTaskNumberColumnDictionaries);
                var appliedTaskName = reader.GetString(appliedTaskNameColumnDictionaries);
                var usedCount = reader.GetInt32(usedCountColumnDictionaries);
                if (!this.appliedTasksForDictionaries.ContainsKey(appliedTaskNumber))
                {
                    this.appliedTasksForDictionaries.Add(appliedTaskNumber, new Tuple<string, int>(appliedTaskName, usedCount));
                }
            }

            // Получение информации о типе узла
            reader.NextResult();
            // The fourth result set holds node types. It can add nodes that have no registered
            // tasks, and the last row for a node sets its type.
            var nodeIdColumnNodeType = reader.GetOrdinal("ID");
            var nodeTypeNodeType = reader.GetOrdinal("Nodetype");
            while (reader.Read())
            {
                var nodeId = reader.GetInt32(nodeIdColumnNodeType);
                // The integer is cast without a range check; NetworkNodeType declares 0 to 2.
                var nodeType = (ApiTxtData.NetworkNodeType)reader.GetInt32(nodeTypeNodeType);
                if (!this.cache.ContainsKey(nodeId))
                {
                    var item = new ApiTxtData { NodeId = nodeId };
                    this.cache.Add(nodeId, item);
                }

                this.cache[nodeId].NodeType = nodeType;
            }
        }
        /// <summary>
        /// Only the two request-limit properties become records and all others are ignored. The
        /// output order follows the dictionary's enumeration order.
        /// </summary>
        private List<ApiRecord> GetRegCenterCategory(Dictionary<AppliedTaskRegistrationPropertyName, string> properties)
        {
            var result = new List<ApiRecord>();
            foreach (var prop in properties)
            {
                if (prop.Key == AppliedTaskRegistrationPropertyName.RestrictionOfDistributiveRequestsAmount)
                {
                    result.Add(new ApiRecord(ApiBuilder.RegCenterSectionName, "User Requests", prop.Value));
                }

                if (prop.Key == AppliedTaskRegistrationPropertyName.RestrictionOfСertificateRequestsAmount)
                {
                    result.Add(new ApiRecord(ApiBuilder.RegCenterSectionName, "Cert Requests", prop.Value));
                }
            }

            return result;
        }
        /// <summary>
        /// This is a lazy iterator, so the reflection runs when AddRange enumerates it. Only public
        /// instance properties carrying TerminalDictionaryRecordAttribute are considered.
        /// </summary>
        private IEnumerable<ApiRecord> GetApiRecordsFromTerminalSettings(TerminalWrapper wrapper)
        {
            var settingsType = typeof(TerminalSettings);
            var propsToProcess = settingsType
                .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(prop => prop.GetCustomAttributes(typeof(TerminalDictionaryRecordAttribute), false).Any())
                .ToArray();
            var settings = wrapper.TerminalSettings;
            foreach (var propInfo in propsToProcess)
            {
                var attributes = propInfo
                    .GetCustomAttributes(typeof(TerminalDictionaryRecordAttribute), false)
                    .OfType<TerminalDictionaryRecordAttribute>();
                // Null property values are skipped entirely, even for attributes with an override.
                var settingsPropertyValue = propInfo.GetValue(settings, null);
                if (settingsPropertyValue == null)
                {
                    continue;
                }

                foreach (var attribute in attributes)
                {
                    // With no override, the value's ToString is emitted. With an override, a
                    // record is emitted only when ToString equals it, and its value is
                    // PropertyValueToOverrideWith. For example, an override of "True" replaced by
                    // "1" emits "1" for true and nothing for false. Several attributes on one
                    // property can produce several records.
                    if (string.IsNullOrWhiteSpace(attribute.PropertyValueToOverride))
                    {
                        yield return new ApiRecord("Terminal", attribute.PropertyName, settingsPropertyValue.ToString());
                    }
                    else if (attribute.PropertyValueToOverride == settingsPropertyValue.ToString())
                    {
                        yield return new ApiRecord("Terminal", attribute.PropertyName, attribute.PropertyValueToOverrideWith);
                    }
                }
            }
        }
        /// <summary>
        /// The counter advances only when a task produced records. If three tasks exist and the
        /// second has no license entry, the categories are AppTask 001 and AppTask 002, with no
        /// gap.
        /// </summary>
        private List<ApiRecord> GetAppliedTasksInformationCategory()
        {
            var records = new List<ApiRecord>();
            var i = 1;
            foreach (var item in this.appliedTasksForDictionaries)
            {
                // The D3 format pads the counter to three digits, so 7 becomes "AppTask 007".
                var appTaskRecords = this.GetAppTaskRecords(item, string.Format("AppTask {0:D3}", i));
                if (appTaskRecords.Any())
                {
                    records.AddRange(appTaskRecords);
                    ++i;
                }
            }

            return records;
        }
        private List<ApiRecord> GetAppTaskRecords(KeyValuePair<AppliedTaskNumber, Tuple<string, int>> pair, string category)
        {
            var records = new List<ApiRecord>();
            int appTaskNumber;
            // Tasks absent from the license registration produce an empty list, which the caller
            // skips.
            if (this.licenseContainer.LicenseInfo.ApplicationTaskRegistration.TryGetValue(pair.Key, out appTaskNumber))
            {
                records.Add(new ApiRecord(category, "TaskName", pair.Value.Item1));
                // The task code is written as four uppercase hex digits, so a code of 26 becomes
                // "001A".
                records.Add(new ApiRecord(category, "IDTask", string.Format("{0:X4}", (int)pair.Key)));
                // The licensed count minus the used count: 10 licensed and 3 used gives "7". The
                // result goes negative if usage exceeds the license.
                records.Add(new ApiRecord(category, "LicensesCount", (appTaskNumber - pair.Value.Item2).ToString()));
            }

            return records;
        }
        private List<ApiRecord> GetCommonSettingsCategory()
        {
            // DisableWindowsFirewall already holds "Off" or "On", converted from the setting's
            // boolean.
            var result = new List<ApiRecord>
            {
                new ApiRecord
                    (
                    ApiBuilder.CommonSectionName,
                    this.defaultStatusWindowsFirewall,
                    this.apiTxtSecuritySettings.DisableWindowsFirewall
                    ),
            };
            return result;
        }
        private List<ApiRecord> GetCommunicationApiCategory(ApiTxtData txtData)
        {
            var result = new List<ApiRecord>();
            string chat, fileExchange;
            // When Communication is registered, both properties are read by indexer, so a missing
            // ChatSign or FileExchangeSign throws KeyNotFoundException.
            if (txtData.AppliedTasksRegisteredOnNode.ContainsKey(AppliedTaskNumber.Communication))
            {
                Dictionary<AppliedTaskRegistrationPropertyName, string> props = txtData.AppliedTasksRegisteredOnNode[AppliedTaskNumber.Communication].Properties;
                chat = props[AppliedTaskRegistrationPropertyName.ChatSign];
                fileExchange = props[AppliedTaskRegistrationPropertyName.FileExchangeSign];
            }
            else
            {
                chat = "false";
                fileExchange = "false";
            }

            result.Add(new ApiRecord(ApiBuilder.CommunicationSectionName, "Chat", chat));
            result.Add(new ApiRecord(ApiBuilder.CommunicationSectionName, "FileExchange", fileExchange));
            return result;
        }
        private List<ApiRecord> GetMonitoringCategory(Dictionary<AppliedTaskRegistrationPropertyName, string> properties)
        {
            var result = new List<ApiRecord>();
            string localStructureManager, localStructureResourceMonitorAgent;
            // TryGetValue leaves the string null when a property is absent, and the record is
            // still added with that null value.
            properties.TryGetValue(AppliedTaskRegistrationPropertyName.StateWatcherManagedNodesNumber, out localStructureManager);
            properties.TryGetValue(AppliedTaskRegistrationPropertyName.StateWatcherDerivedNodesNumber, out localStructureResourceMonitorAgent);
            result.Add(new ApiRecord(ApiBuilder.MonitoringSectionName, "MonitoringNodes", localStructureManager));
            result.Add(new ApiRecord(ApiBuilder.MonitoringSectionName, "MonitoringChildren", localStructureResourceMonitorAgent));
            return result;
        }
        private List<ApiRecord> GetSecuritySettingsCategory(ApiTxtData data)
        {
            // The encryption record is always emitted first. The password records follow only
            // under the condition below.
            var result = new List<ApiRecord>
            {
                new ApiRecord
                    (
                    ApiBuilder.SecuritySectionName,
                    this.encryptionAlgorithm,
                    this.apiTxtSecuritySettings.EncryptionAlgorithmSetting
                    )
            };
            // Password records are emitted only when ClientPasswordSettings is false and at least
            // one task on the node came from a win registration row. Workstaion nodes use the
            // client values, while Coordinator and Endpoint nodes use the coordinator values.
            if (!this.apiTxtSecuritySettings.ClientPasswordSettings && data.IsWinAppliedTaskGroupRegistration)
            {
                result.Add(new ApiRecord(
                    ApiBuilder.SecuritySectionName,
                    this.allowSavePassword,
                    data.NodeType == ApiTxtData.NetworkNodeType.Workstaion
                    ? this.apiTxtSecuritySettings.AllowSavePasswordsForClients
                    : this.apiTxtSecuritySettings.AllowSavePasswordsForCoordinator));
                result.Add(new ApiRecord(
                    ApiBuilder.SecuritySectionName,
                    this.defaultValueSavePassword,
                    data.NodeType == ApiTxtData.NetworkNodeType.Workstaion
                    ? this.apiTxtSecuritySettings.SavePasswordsByDefaultForClients
                    : this.apiTxtSecuritySettings.SavePasswordsByDefaultForCoordinators));
            }

            return result;
        }
        /// <summary>
        /// Converts the loaded security section once into the strings written to records, so each
        /// GetRecords call reuses them.
        /// </summary>
        private class ApiTxtSecuritySettings
        {
            internal ApiTxtSecuritySettings(SecuritySettingsSection settings)
            {
                this.AllowSavePasswordsForClients = this.ConvertBool(settings.AllowSavePasswordsForClients);
                this.AllowSavePasswordsForCoordinator = this.ConvertBool(settings.AllowSavePasswordsForCoordinator);
                this.SavePasswordsByDefaultForClients = this.ConvertBool(settings.SavePasswordsByDefaultForClients);
                this.SavePasswordsByDefaultForCoordinators = this.ConvertBool(settings.SavePasswordsByDefaultForCoordinators);
                this.EncryptionAlgorithmSetting = this.ConvertEncryptionAlgorithm(settings.EncryptionAlgorithm);
                // The flag is inverted: a disabled firewall is written as "Off", and an enabled
                // one as "On".
                this.DisableWindowsFirewall = settings.DisableWindowsFirewall ? "Off" : "On";
                this.ClientPasswordSettings = settings.ClientPasswordSettings;
            }
            internal readonly string AllowSavePasswordsForClients;
            internal readonly string AllowSavePasswordsForCoordinator;
            internal readonly bool ClientPasswordSettings;
            internal readonly string DisableWindowsFirewall;
            internal readonly string EncryptionAlgorithmSetting;
            internal readonly string SavePasswordsByDefaultForClients;
            internal readonly string SavePasswordsByDefaultForCoordinators;
            /// <summary>
            /// Booleans are written as "1" for true and "0" for false.
            /// </summary>
            private string ConvertBool(bool property)
            {
                if (!property)
                {
                    return "0";
                }

                return "1";
            }
            private string ConvertEncryptionAlgorithm(EncryptionAlgorithm algorithm)
            {
                // Only Aes maps to "AES". Every other algorithm value falls to "GOST".
                switch (algorithm)
                {
                    case EncryptionAlgorithm.Aes:
                        return "AES";
                    default:
                        return "GOST";
                }
            }
        }
    }
}
