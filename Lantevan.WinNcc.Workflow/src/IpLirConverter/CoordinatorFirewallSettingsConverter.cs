namespace Lantevan.WinNcc.Workflow.IpLirConverter
{
    using System.Collections.Generic;
    using Lantevan.WinNcc.Contracts.FirewallSettings;
    using Lantevan.WinNcc.Edm;

    /// <summary>
    /// Представляет конвертер Координатора.
    /// </summary>
    [IpLirRecord(@"(?<Kgroup>K[0-1]:)?(?<Type>TIMEOUT):(?<Timeout>[0-9].+)")]
    [IpLirRecord(@"^TCPVPN:(?<Port>[0-9]{1,5})")]
    [IpLirRecord(@"[Ee]:(?<ip>\d{1,3}(?:\.\d{1,3}){3})-0\.0\.0\.0(?::(?<port>(OUT|out|\d{1,5})))?(?<FIX>:FIX)?")]
    [IpLirRecord(@"^(?<Kgroup>K[0-1]:)?(?<Type>DYN(?=:|$)):?(?<SRV>SRV)?$")]
    [IpLirRecord(@"(?<Kgroup>K[0-1]:)?PRID=(?<ParentId>[0-9A-Fa-f]{8})")]
    [IpLirRecord(@"^(?<Kgroup>K[0-1]:)?(?<Type>STAT(?=:|$)):?(?<Port>([0-9]{1,5}|OUT|out))?")]
    [IpLirRecord(@"(?<ip>\d{1,3}(?:\.\d{1,3}){3})(?::(?<port>(OUT|out|\d{1,5})))")]
    [IpLirRecord(@"[Ee]:(?<OwnIp>\d{1,3}(?:\.\d{1,3}){3})-(?<InnerIp>\d{1,3}(?:\.\d{1,3}){3})(?::(?<Port>(OUT|\d{1,5}|out)))?(?<FIX>:FIX)?")]
    [IpLirRecord(@"(?<Kgroup>K[0-1]:)*(?<Type>DNS)://(?<DNS>[^:]+):?(?<Port>([0-9]{1,5}|OUT|out))?")]
    public class CoordinatorFirewallSettingsConverter : CoordinatorFirewallSettingsConverterBase
    {
        /// <summary>
        /// Инициализирует экземпляр <see cref="CoordinatorFirewallSettingsConverter"/>.
        /// </summary>
        /// <param name="patterns"></param>
        public CoordinatorFirewallSettingsConverter(IEnumerable<string> patterns)
            : base(patterns)
        {

        }

        /// <summary>
        /// Создать настройки Динамического уровня защиты узла сети
        /// </summary>
        /// <returns></returns>
        protected override DynamicNATSettings CreateDynamicFirewallSettings()
        {
            // Returns null when the factory result is not DynamicNATSettings, since the "as" cast
            // does not throw.
            return FirewallSettingsFactory.CreateWithoutTcpTunnel(
                NodeType.Coordinator,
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
            // A true flag means the current coordinator settings are ignored and a fresh
            // port-settings object is built, so parsed lines do not merge into existing values.
            if (createNewSettings)
            {
                return FirewallSettingsFactory.CreateWithoutTcpTunnel(
                NodeType.Coordinator,
                FirewallType.StaticNAT,
                true);
            }

            // The cast throws for any node that is not a Coordinator; this relies on
            // ParseStringsProtected filtering node types first.
            return ((Coordinator)node).CoordinatorFirewallSettings.Settings;
        }

        /// <summary>
        /// Возвращает настройки межсетевого экрана для Координатора.
        /// </summary>
        /// <returns></returns>
        protected override FirewallSettings GetCoordinatorFirewallSettings(NetworkNode node)
        {
            // Same cast as above, so it must only be reached for Coordinator nodes.
            return ((Coordinator)node).CoordinatorFirewallSettings;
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
            // Nodes of any other type are ignored silently: no line is parsed and nothing is
            // changed, so the casts in the overrides never fail.
            if (!(node is Coordinator))
            {
                return;
            }

            ParseStringsCore(stringsToParse, node, repository, mergingFlag);
        }
    }
}
