using System.Collections.Generic;
using System.Linq;
using FirewallSettings = Lantevan.WinNcc.Contracts.FirewallSettings;

namespace Lantevan.WinNcc.Directories {
    /// <summary>
    /// Абстрактный класс для создания записей брандмауэра для координаторов.
    /// </summary>
    /// <typeparam name="TSettings">Тип настроек брандмауэра.</typeparam>
    public abstract class FirewallRecordBuilderForCoordinator<TSettings> :
            IpLirRecordBuilderBase
            where TSettings : FirewallSettings.BaseFirewallSettings {

        /// <summary>
        /// Создать запись для записи с адресом адаптера сетевого адаптера.
        /// </summary>
        /// <param name="node">Настраиваемый узел.</param>
        /// <param name="settings">Настройки брандмауэра.</param>
        /// <returns>Запись с адресом адаптера.</returns>
        protected virtual IplirAdrRecord GetAdapterIpRecord( NetworkNodeData node, TSettings settings ) {

            return new IplirAdrRecord(
                node.NetworkAddress,
                string.Format(
                    "E:{0}-0.0.0.0:OUT",
                    string.IsNullOrEmpty( settings.FirewallAdapterIPAddress ) ? "0.0.0.0" : settings.FirewallAdapterIPAddress ),
                FirewallSettings.ConfigurationType.Any );
        }

        /// <summary>
        /// Получить собственные записи для координаторакоординатора.
        /// </summary>
        /// <param name="node">Настраиваемый узел.</param>
        /// <param name="settings">Настройки брандмауэра.</param>
        /// <returns>Перечисление записей.</returns>
        protected virtual IEnumerable<IplirAdrRecord> GetOwnRecordsForCoordinator( NetworkNodeData node, TSettings settings ) {
            // Default yields nothing; derived builders override to add their own entries.
            yield break;
        }

        /// <summary>
        /// Получить публичные записи для координатора.
        /// </summary>
        /// <param name="node">Настраиваемый узел.</param>
        /// <param name="settings">Настройки брандмауэра.</param>
        /// <returns>Перечисление записей.</returns>
        protected virtual IEnumerable<IplirAdrRecord> GetPublicRecordsForCoordinator( NetworkNodeData node, TSettings settings ) {
            // Default yields nothing; derived builders override to add published entries.
            yield break;
        }

        /// <summary>
        /// Получить собственные записи узла по каждой его настройке брандмауэра типа <typeparamref name="TSettings"/>:
        /// запись с адресом адаптера, если нужно, и записи координатора.
        /// </summary>
        /// <param name="node">Настраиваемый узел.</param>
        /// <returns>Перечисление записей.</returns>
        protected override IEnumerable<IplirAdrRecord> GetOwnRecordsForNode( NetworkNodeData node ) {
            return node.GetFirewallSettings().OfType<TSettings>()
                .SelectMany( settings => GetAdapterIpRecordIfSetted( node, settings ).Concat( GetOwnRecordsForCoordinator( node, settings ) ) );
        }

        /// <summary>
        /// Получить публичные записи связанного узла по каждой его настройке брандмауэра типа <typeparamref name="TSettings"/>.
        /// </summary>
        /// <param name="ownNode">Узел, для которого создаются записи.</param>
        /// <param name="linkedNode">Связанный узел.</param>
        /// <returns>Перечисление записей.</returns>
        protected override IEnumerable<IplirAdrRecord> GetPublicRecordsForNode( NetworkNodeData ownNode, NetworkNodeData linkedNode ) {
            return linkedNode.GetFirewallSettings().OfType<TSettings>()
                .SelectMany( settings => GetPublicRecordsForCoordinator( linkedNode, settings ) );
        }

        /// <summary>
        ///  Получить запись с адрессом адаптера, если нужно.
        /// </summary>
        /// <param name="node">Настраиваемый узел.</param>
        /// <param name="settings">Настройки брандмауэра.</param>
        /// <returns>Перечисление записей.</returns>
        private IEnumerable<IplirAdrRecord> GetAdapterIpRecordIfSetted( NetworkNodeData node, TSettings settings ) {
            // The adapter record is produced only when the adapter address type is ManuallySet;
            // otherwise the sequence is empty.
            if( settings.AdapterIPAddressType == FirewallSettings.AdapterIPAddressType.IPAddress ) {
                yield return GetAdapterIpRecord( node, settings );
            }
        }
    }
}
