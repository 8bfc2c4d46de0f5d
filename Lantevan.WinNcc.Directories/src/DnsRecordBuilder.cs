using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantevan.WinNcc.Directories {
    /// <summary>
    /// Абстрактный класс для построения записей в ipLIR.ini, предназначенных для 
    /// доступа по DNS-адресу.
    /// </summary>
    public abstract class DnsRecordBuilder : IpLirRecordBuilderBase {
        /// <summary>
        /// Создать записи для ipLir.ini для DNS-адреса.
        /// </summary>
        /// <param name="name">Содержит DNS-адрес.</param>
        /// <param name="node">Содержит информацию об узле.</param>
        /// <returns>Перечисление записей.</returns>
        protected abstract IEnumerable<IplirAdrRecord> CreateDnsRecords( string name, NetworkNodeData node );

        /// <summary>
        /// Получить строку DNS-адреса.
        /// </summary>
        /// <param name="name">Содержит DNS-адрес.</param>
        /// <param name="port">Содержит порт.</param>
        /// <returns>Сгенерированная строка.</returns>
        protected string GetDnsString( string name, int? port = null ) {
            if( port != null ) {
                return string.Format( "DNS://{0}:{1}", name, GetPortString( port.Value ) );
            }

            return string.Format( "DNS://{0}", name );
        }

        /// <summary>
        /// Получить собственные записи для узла.
        /// </summary>
        /// <param name="node">Объект-запись, содержащий информацию об узле.</param>
        /// <returns>Перечисление записей для ipLir.ini.</returns>
        protected override IEnumerable<IplirAdrRecord> GetOwnRecordsForNode( NetworkNodeData node ) {
            // Null is rejected before the UseDns check so the failure is immediate rather than
            // deferred by the lazy query.
            if( node == null ) {
                throw new ArgumentNullException( "node" );
            }

            // Если для узла не включен флаг использования DNS, то записи не создаются
            if( node.UseDns == false ) {
                // Returns an empty array, not null, so callers can always enumerate.
                return new IplirAdrRecord[0];
            }

            // One node may have several DNS names; each name can expand into several records,
            // flattened into one sequence.
            return from dns in GetDnsForNode( node )
                from rec in CreateDnsRecords( dns, node )
                select rec;
        }

        /// <summary>
        /// Получить публичные записи для узла.
        /// </summary>
        /// <param name="ownNode">Объект-запись, содержащий информацию об узле, для которого создается обработка.</param>
        /// <param name="linkedNode">Объект-запись, содержащий информацию об узле координатора.</param>
        /// <returns>Перечисление записей для ipLir.ini.</returns>
        protected override IEnumerable<IplirAdrRecord> GetPublicRecordsForNode( NetworkNodeData ownNode, NetworkNodeData linkedNode ) {
            // Published records for a linked coordinator are exactly that coordinator's own DNS
            // records.
            return GetOwnRecords( linkedNode );
        }
    }
}
