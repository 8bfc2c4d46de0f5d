namespace Lantevan.WinNcc.Workflow.IpLirConverter
{
    using System.Collections.Generic;
    using Lantevan.WinNcc.Contracts.FirewallSettings;
    using Lantevan.WinNcc.Edm;

    /// <summary>
    /// Представляет конвертер Абонентского пункта.
    /// </summary>
    [IpLirRecord(@"^(?<Kgroup>K[0-1]:)?(?<Type>DYN(?=:|$)):?(?<SRV>SRV)?$")]
    [IpLirRecord(@"(?<Kgroup>K[0-1]:)*(?<Type>DNS)://(?<DNS>[^:]+):?(?<Port>([0-9]{1,5}|OUT|out))?")]
    [IpLirRecord(@"(?<Kgroup>K[0-1]:)?PRID=(?<ParentId>[0-9A-Fa-f]{8})")]
    [IpLirRecord(@"[Ee]:(?<OwnIp>\d{1,3}(?:\.\d{1,3}){3})-(?<InnerIp>\d{1,3}(?:\.\d{1,3}){3})(?::(?<Port>(OUT|\d{1,5}|out)))?(?<FIX>:FIX)?")]
    [IpLirRecord(@"^(?<Kgroup>K[0-1]:)?(?<Type>STAT(?=:|$)):?(?<Port>([0-9]{1,5}|OUT|out))?")]
    [IpLirRecord(@"[Ee]:(?<ip>\d{1,3}(?:\.\d{1,3}){3})-0\.0\.0\.0(?::(?<port>(OUT|out|\d{1,5})))?(?<FIX>:FIX)?")]
    [IpLirRecord(@"(?<ip>\d{1,3}(?:\.\d{1,3}){3})(?::(?<port>(OUT|out|\d{1,5})))")]
    [IpLirRecord(@"^TCPVPN:(?<Port>[0-9]{1,5})")]
    [IpLirRecord(@"(?<Kgroup>K[0-1]:)?(?<Type>TIMEOUT):(?<Timeout>[0-9].+)")]
    public class EndpointFirewallSettingsConverter : CoordinatorFirewallSettingsConverterBase
    {
        /// <summary>
        /// Инициализирует экземпляр <see cref="EndpointFirewallSettingsConverter"/>.
        /// </summary>
        /// <param name="patterns"></param>
        public EndpointFirewallSettingsConverter(IEnumerable<string> patterns)
            : base(patterns)
        {

        }

        /// <summary>
        /// Создать настройки Динамического уровня защиты узла сети
        /// </summary>
        /// <returns></returns>
        protected override DynamicNATSettings CreateDynamicFirewallSettings()
        {
            // Same factory call as the coordinator converter but with NodeType.Endpoint; the "as"
            // cast yields null if the result is not DynamicNATSettings.
            return FirewallSettingsFactory.CreateWithoutTcpTunnel(
                NodeType.Endpoint,
                FirewallType.DynamicNAT,
                true) as DynamicNATSettings;
        }

        /// <summary>
        /// Возвращает текущее же значение настроек Координатора.
        /// </summary>
        /// <param name="node">Узел сети.</param>
        /// <param name="createNewSettings">Флаг создать ли новые настройки</param>
        /// <returns>
        /// Текущее же значение настроек Координатора.
        /// </returns>
        protected override BaseFirewallSettings GetBaseCoordinatorFirewallSettings(NetworkNode node, bool createNewSettings)
        {
            // When the flag is true, the endpoint's existing settings are bypassed and new
            // port-settings are created instead.
            if (createNewSettings)
            {
                return FirewallSettingsFactory.CreateWithoutTcpTunnel(
                NodeType.Endpoint,
                FirewallType.StaticNAT,
                true);
            }

            // The cast to Endpoint throws for other node types; ParseStringsProtected guarantees
            // only Endpoint nodes get here.
            return ((Endpoint)node).FirewallSettings.Settings;
        }

        /// <summary>
        /// Возвращает настройки межсетевого экрана для Координатора.
        /// </summary>
        /// <returns></returns>
        protected override FirewallSettings GetCoordinatorFirewallSettings(NetworkNode node)
        {
            // Returns the wrapper object, unlike the method above, which returns its inner
            // Settings.
            return ((Endpoint)node).FirewallSettings;
        }

        /// <summary>
        /// Выполняет разбор набора строк в узле сети.
        /// </summary>
        /// <param name="stringsToParse">Строки для разбора.</param>
        /// <param name="node">Узел сети.</param>
        /// <param name="repository">Репозиторий для доступа к данным.</param>
        /// <param name="mergingFlag">Объединить ли с текущими настройками.</param>
        protected override void ParseStringsProtected(IEnumerable<string> stringsToParse, NetworkNode node, IEntityRepository repository, bool mergingFlag)
        {
            // Non-endpoint nodes are skipped without error, which keeps the Endpoint casts above
            // safe.
            if (!(node is Endpoint))
            {
                return;
            }

            ParseStringsCore(stringsToParse, node, repository, mergingFlag);
        }
    }
}
