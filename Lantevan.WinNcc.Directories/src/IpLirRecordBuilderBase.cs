using System.Collections.Generic;
using System.Linq;

namespace Lantevan.WinNcc.Directories
{
    /// <summary>
    /// Базовый построитель IPLIR-записей: записи узла о самом себе и записи, публикуемые узлом для связанных с ним узлов.
    /// </summary>
    public abstract class IpLirRecordBuilderBase : IIpLirRecordBuilder
    {
        /// <summary>
        /// Порт по умолчанию, в записях он пишется как OUT.
        /// </summary>
        private const int DefaultPort = 55777;

        /// <summary>
        /// Сгенерировать записи: для своего узла (один и тот же узел в обоих параметрах) - собственные записи,
        /// иначе - публичные записи связанного узла.
        /// </summary>
        /// <param name="ownNode">Данные о своём узле сети</param>
        /// <param name="linkedNode">Данные о стыкуемом узле сети</param>
        public List<IplirAdrRecord> GetRecords(NetworkNodeData ownNode, NetworkNodeData linkedNode)
        {
            return (ownNode.Id == linkedNode.Id
                ? GetOwnRecordsForNode(ownNode)
                : GetPublicRecordsForNode(ownNode, linkedNode)).ToList();
        }

        /// <summary>
        /// Получить собственные записи для узла.
        /// </summary>
        protected virtual IEnumerable<IplirAdrRecord> GetOwnRecordsForNode(NetworkNodeData node)
        {
            return Enumerable.Empty<IplirAdrRecord>();
        }

        /// <summary>
        /// Получить публичные записи связанного узла.
        /// </summary>
        protected virtual IEnumerable<IplirAdrRecord> GetPublicRecordsForNode(NetworkNodeData ownNode, NetworkNodeData linkedNode)
        {
            return Enumerable.Empty<IplirAdrRecord>();
        }

        /// <summary>
        /// Собственные записи узла, как он сам их видит.
        /// </summary>
        protected IEnumerable<IplirAdrRecord> GetOwnRecords(NetworkNodeData node)
        {
            return GetOwnRecordsForNode(node);
        }

        /// <summary>
        /// Строка порта: порт по умолчанию 55777 пишется как OUT, остальные - числом.
        /// </summary>
        protected string GetPortString(int port)
        {
            return port == DefaultPort ? "OUT" : port.ToString();
        }

        /// <summary>
        /// DNS-имена узла.
        /// </summary>
        protected IEnumerable<string> GetDnsForNode(NetworkNodeData node)
        {
            return node.DnsNames;
        }
    }
}
