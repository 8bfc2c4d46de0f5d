using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.License;
using Lantevan.WinNcc.Contracts.License.Sections;

namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Представляет собой подсекцию раздела лицензионного файла "Параметры прикладных задач",
    /// содержащую в себе описание об объектах лицензирования "Прикладная задача".
    /// 
    /// Объекты лицензирования подсекции "Параметры добавления ролей" - это максимальное 
    /// количество добавляемых объектов той или иной категории. Например, максимальное количество 
    /// адресов ресурса в ViPNetWeb-Шлюзе.
    /// Такое деление требуется, чтобы общее количество добавляемых объектов аддитивного типа 
    /// не переносилось при переносе лицензий с версии на версию.
    /// </summary>
    public class AppTaskRegistrationAttributesSection : LicenseSection
    {
        /// <summary>
        /// Each limit is a fixed field rather than a dictionary entry, so this section always holds
        /// exactly these eight properties.
        /// </summary>
        private LicenseProperty addressesInWebGateCountProperty;
        private LicenseProperty availabilityCAProperty;
        private LicenseProperty childServersInStateWatcherCountProperty;
        private LicenseProperty clustersInVipNetClusterCountProperty;
        private LicenseProperty nodesInPolicyManagerCountProperty;
        private LicenseProperty nodesInStateWatcherCountProperty;
        private LicenseProperty serverConnectionsInIpSecCountProperty;
        private LicenseProperty clientSessionsInIpSecCountProperty;

        public AppTaskRegistrationAttributesSection()
        {
            // Every limit starts as Forbidden. Line number and order place each item in the
            // license file, and order values must not collide with the other properties here.
            clustersInVipNetClusterCountProperty = new LicenseProperty(
                value: LicenseValue.Forbidden,
                lineNumber: 70,
                nameResourceKey: "MaximumNumberOfClustersForVipNetCluster",
                category: LicenseCategory.ParametersAdditionRoles,
                order: 1);

            addressesInWebGateCountProperty = new LicenseProperty(
                value: LicenseValue.Forbidden,
                lineNumber: 72,
                nameResourceKey: "MaximumNumberOfAddressesForWebGate",
                category: LicenseCategory.ParametersAdditionRoles,
                order: 2);

            // The positional arguments follow the same order as the named calls: value, line
            // number, name, category and order. The trailing true is the last constructor
            // parameter.
            nodesInStateWatcherCountProperty = new LicenseProperty(
                LicenseValue.Forbidden,
                97,
                "MaximumMonitoringNodesCount",
                LicenseCategory.ParametersAdditionRoles,
                4,
                null,
                null,
                null,
                true);

            nodesInPolicyManagerCountProperty = new LicenseProperty(
                LicenseValue.Forbidden,
                84,
                "MaximumNodeCountForPolicyManager",
                LicenseCategory.ParametersAdditionRoles,
                3,
                null,
                null,
                null,
                true);

            childServersInStateWatcherCountProperty = new LicenseProperty(
                LicenseValue.Forbidden,
                98,
                "MaximumCountOfChildMonitoringNodes",
                LicenseCategory.ParametersAdditionRoles,
                5,
                null,
                null,
                null,
                true);

            // This is the only property here in NetworkObjectsLimitCount and with a resource key
            // as its name. The others are ParametersAdditionRoles.
            availabilityCAProperty = new LicenseProperty(
                value: LicenseValue.Forbidden,
                lineNumber: null,
                nameResourceKey: LicenseConstants.AvailabilityCaResourceKey,
                category: LicenseCategory.NetworkObjectsLimitCount,
                order: 6);

            // The two IPsec limits have no line number, unlike the older limits.
            serverConnectionsInIpSecCountProperty = new LicenseProperty(
                LicenseValue.Forbidden,
                null,
                "MaximumCountOfServerConnections",
                LicenseCategory.ParametersAdditionRoles,
                10,
                null,
                null,
                null,
                true);

            clientSessionsInIpSecCountProperty = new LicenseProperty(
                LicenseValue.Forbidden,
                null,
                "MaximumCountOfClientSessions",
                LicenseCategory.ParametersAdditionRoles,
                11,
                null,
                null,
                null,
                true);

        }

        /// <summary>
        /// The chained this() call must run first so the properties exist before the setters write
        /// to them. Each int is cast directly to LicenseValue without range checks.
        /// </summary>
        public AppTaskRegistrationAttributesSection(int clustersInVipNetClusterCount, int addressesInWebGateCount, int nodesInPolicyManagerCount, int nodesInStateWatcherCount, int childServersInStateWatcherCount, int availabilityCA, int serverConnectionsInIpSecCount, int clientSessionsInIpSecCount) : this()
        {
            ClustersInVipNetClusterCount = (LicenseValue)clustersInVipNetClusterCount;
            AddressesInWebGateCount = (LicenseValue)addressesInWebGateCount;
            NodesInStateWatcherCount = (LicenseValue)nodesInStateWatcherCount;
            NodesInPolicyManagerCount = (LicenseValue)nodesInPolicyManagerCount;
            ChildServersInStateWatcherCount = (LicenseValue)childServersInStateWatcherCount;
            AvailabilityCA = (LicenseValue)availabilityCA;
            ServerConnectionsInIpSecCount = (LicenseValue)serverConnectionsInIpSecCount;
            ClientSessionsInIpSecCount = (LicenseValue)clientSessionsInIpSecCount;
        }

        /// <summary>
        /// Получает или задает максимальное количество адресов ресурса в ViPNet-Шлюзе.
        /// </summary>
        public LicenseValue AddressesInWebGateCount
        {
            // Each accessor reads or writes the backing property, so changes show up in
            // GetAllProperties and in clones made later.
            get { return addressesInWebGateCountProperty.Value; }
            set { addressesInWebGateCountProperty.Value = value; }
        }

        /// <summary>
        /// Получает или задает версию лицензии о максимальном количестве адресов ресурса в ViPNet-Шлюзе.
        /// </summary>
        public string AddressesInWebGateVersion
        {
            get { return addressesInWebGateCountProperty.Version; }
            set { addressesInWebGateCountProperty.Version = value; }
        }

        /// <summary>
        /// Получает или задает количество серверов ЦА с использованием резервирования.
        /// </summary>
        public LicenseValue AvailabilityCA
        {
            get { return availabilityCAProperty.Value; }
            set { availabilityCAProperty.Value = value; }
        }

        /// <summary>
        ///  Получает или задает версию лицензии о количестве серверов ЦА с использованием резервирования.
        /// </summary>
        public string AvailabilityCAVersion
        {
            get { return availabilityCAProperty.Version; }
            set { availabilityCAProperty.Version = value; }
        }

        /// <summary>
        /// Получает или задает максимальное количество дочерних серверов в Центре управления сетью.
        /// </summary>
        public LicenseValue ChildServersInStateWatcherCount
        {
            get { return childServersInStateWatcherCountProperty.Value; }
            set { childServersInStateWatcherCountProperty.Value = value; }
        }

        /// <summary>
        /// Получает или задает версию лицензии о максимальном количестве дочерних серверов в Центре управления сетью.
        /// </summary>
        public string ChildServersInStateWatcherVersion
        {
            get { return childServersInStateWatcherCountProperty.Version; }
            set { childServersInStateWatcherCountProperty.Version = value; }
        }

        /// <summary>
        /// Получает или задает максимальное количество кластеров в ViPNet-Кластере.
        /// </summary>
        public LicenseValue ClustersInVipNetClusterCount
        {
            get { return clustersInVipNetClusterCountProperty.Value; }
            set { clustersInVipNetClusterCountProperty.Value = value; }
        }

        /// <summary>
        /// Получает или задает версию лицензии о максимальном количестве кластеров в ViPNet-Кластере.
        /// </summary>
        public string ClustersInVipNetClusterVersion
        {
            get { return clustersInVipNetClusterCountProperty.Version; }
            set { clustersInVipNetClusterCountProperty.Version = value; }
        }

        /// <summary>
        /// Получает или задает максимальное количество узлов в конфигурации Менеджера политиками.
        /// </summary>
        public LicenseValue NodesInPolicyManagerCount
        {
            get { return nodesInPolicyManagerCountProperty.Value; }
            set { nodesInPolicyManagerCountProperty.Value = value; }
        }

        /// <summary>
        /// Получает или задает версию лицензии о максимальном количестве узлов в конфигурации Менеджера политиками.
        /// </summary>
        public string NodesInPolicyManagerVersion
        {
            get { return nodesInPolicyManagerCountProperty.Version; }
            set { nodesInPolicyManagerCountProperty.Version = value; }
        }

        /// <summary>
        /// Получает или задает максимальное количество узлов мониторинга в Центре управления сетью.
        /// </summary>
        public LicenseValue NodesInStateWatcherCount
        {
            get { return nodesInStateWatcherCountProperty.Value; }
            set { nodesInStateWatcherCountProperty.Value = value; }
        }

        /// <summary>
        /// Получает или задает версию лицензии о максимальном количестве узлов мониторинга в Центре управления сетью.
        /// </summary>
        public string NodesInStateWatcherVersion
        {
            get { return nodesInStateWatcherCountProperty.Version; }
            set { nodesInStateWatcherCountProperty.Version = value; }
        }

        /// <summary>
        /// Получает или задает максимальное количество cоединений с серверами на один ViPNet-Координатор.
        /// </summary>
        public LicenseValue ServerConnectionsInIpSecCount
        {
            get { return serverConnectionsInIpSecCountProperty.Value; }
            set { serverConnectionsInIpSecCountProperty.Value = value; }
        }

        /// <summary>
        /// Получает или задает версию лицензии о максимальном количестве cоединений с серверами на один ViPNet-Координатор.
        /// </summary>
        public string ServerConnectionsInIpSecVersion
        {
            get { return serverConnectionsInIpSecCountProperty.Version; }
            set { serverConnectionsInIpSecCountProperty.Version = value; }
        }

        /// <summary>
        /// Получает или задает максимальное количество uобщих cоединений клиентов с cетью.
        /// </summary>
        public LicenseValue ClientSessionsInIpSecCount
        {
            get { return clientSessionsInIpSecCountProperty.Value; }
            set { clientSessionsInIpSecCountProperty.Value = value; }
        }

        /// <summary>
        /// Получает или задает версию лицензии о максимальном количестве uобщих cоединений клиентов с cетью.
        /// </summary>
        public string ClientSessionsInIpSecVersion
        {
            get { return clientSessionsInIpSecCountProperty.Version; }
            set { clientSessionsInIpSecCountProperty.Version = value; }
        }

        /// <summary>
        /// Returns the live instances, so callers that change them change this section. This order
        /// differs from the order values.
        /// </summary>
        public override IEnumerable<LicenseProperty> GetAllProperties()
        {
            return new[]
            {
                addressesInWebGateCountProperty,
                childServersInStateWatcherCountProperty,
                clustersInVipNetClusterCountProperty,
                nodesInPolicyManagerCountProperty,
                nodesInStateWatcherCountProperty,
                availabilityCAProperty,
                serverConnectionsInIpSecCountProperty,
                clientSessionsInIpSecCountProperty
            };
        }

        public override LicenseSection Clone()
        {
            // The default constructor first builds fresh properties, then the initializer replaces
            // them with clones, so the copy shares no instances with the original.
            var section = new AppTaskRegistrationAttributesSection
            {
                clustersInVipNetClusterCountProperty = clustersInVipNetClusterCountProperty.Clone(),
                addressesInWebGateCountProperty = addressesInWebGateCountProperty.Clone(),
                nodesInPolicyManagerCountProperty = nodesInPolicyManagerCountProperty.Clone(),
                nodesInStateWatcherCountProperty = nodesInStateWatcherCountProperty.Clone(),
                childServersInStateWatcherCountProperty = childServersInStateWatcherCountProperty.Clone(),
                availabilityCAProperty = availabilityCAProperty.Clone(),
                serverConnectionsInIpSecCountProperty = serverConnectionsInIpSecCountProperty.Clone(),
                clientSessionsInIpSecCountProperty = clientSessionsInIpSecCountProperty.Clone()
            };

            return section;
        }
    }
}
