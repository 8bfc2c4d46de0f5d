/*
 * Turns per-node role license data into the bytes of a drametec.xml file. InitializeCommonData
 * must run first for the target node ids: it loads one stored-procedure result set into
 * internalCache, grouped by node id. Build then reads that cache through CreateContent and
 * License. Each cached role the tag map knows becomes one licensed-object element. State-watcher
 * roles also get node-count objects read from the node's own registration. The result is wrapped
 * in itcs_license inside the package root and written to the file as UTF-8 bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.License.Sections;
using Lantevan.WinNcc.Contracts.Licensing;
using Lantevan.WinNcc.Contracts.Metadata;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Licensing;

namespace Lantevan.WinNcc.Directories.DataFormation
{
    /// <summary>
    /// Класс для создания drametec файлов.
    /// </summary>
    public class DrametecXmlBuilder : DictionaryBuilderBase
    {
        /// <summary>
        /// Role license rows keyed by node id; filled only by InitializeCommonData and read by
        /// License, so a node must be loaded before it is built.
        /// </summary>
        private readonly Dictionary<int, List<RoleLicenseInfo>> internalCache = new Dictionary<int, List<RoleLicenseInfo>>();

        /// <summary>
        /// Roles whose registration can carry the state-watcher monitored-node and child-server
        /// counts.
        /// </summary>
        private readonly List<AppliedTaskNumber> rolesWithStatewatcherMonitoredNodes = new List<AppliedTaskNumber> 
        {
            AppliedTaskNumber.StateWatcher, AppliedTaskNumber.StateWatcherConsole, AppliedTaskNumber.StateWatcherServer
        };

        private List<AppliedTaskNumber> RolesWithStatewatcherMonitoredNodes
        {
            get { return rolesWithStatewatcherMonitoredNodes; }
        }
                
        /// <summary>
        /// Roles written with their numeric value as well as their attributes; every other licensed
        /// role gets attributes only.
        /// </summary>
        private readonly List<AppliedTaskNumber> rolesWithValueForDirectory = new List<AppliedTaskNumber>
        {
            AppliedTaskNumber.NetworkDirectory, AppliedTaskNumber.NetworkDirectoryForCoadd
        };

        /// <summary>
        /// Written by hand because XElement.ToString never emits an XML declaration.
        /// </summary>
        private readonly string xmlDeclaration = @"<?xml version=""1.0"" encoding=""utf-8""?>";

        /// <summary>
        /// Создает файл drametec.xml
        /// </summary>
        /// <param name="drameteceXmlFile">Файл drametec.xml.</param>
        /// <param name="networkNode">Информация об узле сети.</param>
        public void Build(DrametecXmlFile drameteceXmlFile, NetworkNode networkNode)
        {
            byte[] content = CreateContent(networkNode);
            drameteceXmlFile.Write(content, 0, content.Length);
        }

        /// <summary>
        /// предзагрузка в кэш список коллекции ролей и параметры лицензирования роли.
        /// </summary>
        /// <param name="targetNodes"></param>
        public void InitializeCommonData(IEnumerable<int> targetNodes)
        {
            // The node ids are passed to the procedure as the @NodeList parameter, and each
            // returned row is one role of one node.
            using (Reader reader = CreateReader("Ncc.usp_GetDrametecData", targetNodes, "@NodeList"))
            {
                int idOrdinal = reader.GetOrdinal("NodeId");
                int appliedTaskCodeOrdinal = reader.GetOrdinal("AppliedTaskCode");
                int valueOrdinal = reader.GetOrdinal("Value");
                int maxVersionOrdinal = reader.GetOrdinal("MaxVersion");
                int activationDateOrdinal = reader.GetOrdinal("ActivationDate");
                int expirationDateOrdinal = reader.GetOrdinal("ExpirationDate");
                int objectIdOrdinal = reader.GetOrdinal("LicenseObjectId");
                while (reader.Read())
                {
                    int nodeId = reader.GetInt32(idOrdinal);
                    // Lists are only ever created here, never cleared. Rows for a node that is
                    // already cached are appended to its existing list.
                    if (!internalCache.ContainsKey(nodeId))
                    {
                        internalCache[nodeId] = new List<RoleLicenseInfo>();
                    }

                    int appliedCode = reader.GetInt32(appliedTaskCodeOrdinal);
                    int value = reader.GetInt32(valueOrdinal);
                    string maxVersion = reader.GetString(maxVersionOrdinal);
                    DateTime? activationDate = reader.GetDateTime(activationDateOrdinal);
                    DateTime? expirationDate = reader.GetDateTime(expirationDateOrdinal);
                    string objectId = reader.GetString(objectIdOrdinal);
                    var licenseObjectAttrs =
                        new LicenseObjectAttributes
                        {
                            MaxVersion = maxVersion, ActivationDate = activationDate, ExpirationDate = expirationDate, LicenseObjectId = objectId
                        };
                    // The integer code is cast straight to AppliedTaskNumber. A code with no
                    // matching member still produces an entry, and WriteRoleToXmlElement later
                    // drops it if it has no tag.
                    var itemCollectionTaskItem = new RoleLicenseInfo((AppliedTaskNumber) appliedCode, value, licenseObjectAttrs);

                    internalCache[nodeId].Add(itemCollectionTaskItem);
                }
            }
        }

        private void AddStateWatcherAdditionalLicenseObjects(NetworkNode networkNode, XElement license)
        {
            // Takes the first registration whose applied task is any of the state-watcher roles.
            var registration = networkNode.AppliedTaskRegistrations.FirstOrDefault(x => RolesWithStatewatcherMonitoredNodes.Contains(x.AppliedTask.Code));

            // Each count is stored as string metadata and written only when present. int.Parse
            // throws if the text is not an integer; for example, "12" becomes a value of 12.
            var monitoredNodesCount = (StringMetadata)registration[AppliedTaskRegistrationPropertyName.StateWatcherManagedNodesNumber];
            if (monitoredNodesCount != null)
            {
                license.LicensedObjectWithValueAndAttributes(
                    "statewatcher-monitored-nodes",
                    new LicenseProperty(int.Parse(monitoredNodesCount.Value)));
            }

            var monitoredChildServersCount = (StringMetadata)registration[AppliedTaskRegistrationPropertyName.StateWatcherDerivedNodesNumber];
            if (monitoredChildServersCount != null)
            {
                license.LicensedObjectWithValueAndAttributes(
                    "statewatcher-monitored-child-servers",
                    new LicenseProperty(int.Parse(monitoredChildServersCount.Value)));
            }
        }

        private byte[] CreateContent(NetworkNode networkNode)
        {
            // The generated package root is the outer element; the node's license sits one level
            // below it, inside itcs_license.
            XElement drametec2Package = Drametec2LicenseGenerator.DrameTecensePackage();
            drametec2Package.Add(DrameTecense(License(networkNode)));

            // DisableFormatting keeps the whole document on one line after the declaration line.
            string content = xmlDeclaration + Environment.NewLine + drametec2Package.ToString(SaveOptions.DisableFormatting);
            // Encoding.UTF8.GetBytes emits no byte-order mark, so the bytes begin with the
            // declaration.
            return System.Text.Encoding.UTF8.GetBytes(content);
        }

        private XElement DrameTecense(object content)
        {
            return new XElement("itcs_license", content);
        }

        private XElement License(NetworkNode networkNode)
        {
            // The dictionary indexer throws KeyNotFoundException for a node that
            // InitializeCommonData did not load.
            var cachedItemCollectionTaskItems = internalCache[networkNode.Id];
            var drametec = new XElement("license");
            foreach (RoleLicenseInfo item in cachedItemCollectionTaskItems)
            {
                WriteRoleToXmlElement(item, drametec);

                // For each cached state-watcher role, the count objects are appended right after
                // that role's element.
                if (RolesWithStatewatcherMonitoredNodes.Contains(item.AppliedTaskNumber))
                {
                    AddStateWatcherAdditionalLicenseObjects(networkNode, drametec);
                }
            }

            return drametec;
        }

        private void WriteRoleToXmlElement(RoleLicenseInfo roleLicenseInfo, XElement licenseElement)
        {
            // Roles without a license tag add nothing to the element.
            if (!DrametecLicenseObjectsTags.IsRoleLicensed(roleLicenseInfo.AppliedTaskNumber))
            {
                return;
            }

            string licenseObjectTag = DrametecLicenseObjectsTags.GetLicenseObjectTag(roleLicenseInfo.AppliedTaskNumber);

            // The file writes NetworkDirectory and NetworkDirectoryForCoadd roles with their value
            // as well as their attributes.
            if (rolesWithValueForDirectory.Contains(roleLicenseInfo.AppliedTaskNumber))
            {
                licenseElement.LicensedObjectWithValueAndAttributes(licenseObjectTag, roleLicenseInfo);
            }
            else
            {
                licenseElement.LicensedObjectWithAttributes(licenseObjectTag, roleLicenseInfo);
            }
        }
    }
}
