using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.DbStateChache
{
    /// <summary>
    /// Cached node record. Its type comes from the caller rather than from the inner identifier.
    /// </summary>
    public class NodeDbCacheObject : LinkableDbCacheObject
    {
        /// <summary>
        /// Создает экземпляр класса <see cref="NodeDbCacheObject"/>.
        /// </summary>
        /// <param name="id">Идентификатор.</param>
        /// <param name="networkNumber">Номер сети.</param>
        /// <param name="innerNetworkIdentifier">Внутренний сетевой идентификатор.</param>
        /// <param name="name">Имя объекта.</param>
        /// <param name="numberInsideNetwork">Порядковый номер внутри сети.</param>
        /// <param name="numberOnCoordinator">Порядковый номер на координаторе сети.</param>
        /// <param name="keyVariant">Вариант ключей.</param>
        /// <param name="nodeType">Тип узла.</param>
        public NodeDbCacheObject(
            int id,
            int networkNumber,
            int innerNetworkIdentifier,
            string name,
            int numberInsideNetwork,
            int numberOnCoordinator,
            int keyVariant,
            DomainModel nodeType,
            int? tunnelCount)
            : base(id, networkNumber, innerNetworkIdentifier, name, -1)
        {
            // The base constructor passes -1 for the collective identifier, so nodes never get a
            // collective hash code.
            this.NumberInsideNetwork = numberInsideNetwork;
            this.NumberOnCoordinator = numberOnCoordinator;
            // Replaces the node-or-collective type the base constructor chose.
            this.Type = nodeType;
            this.KeyVariant = keyVariant;
            this.TunnelCount = tunnelCount;
        }

        /// <summary>
        /// Вариант ключей.
        /// </summary>
        public int KeyVariant { get; private set; }

        /// <summary>
        /// Порядковый номер внутри сети.
        /// </summary>
        public int NumberInsideNetwork { get; private set; }

        /// <summary>
        /// Порядковый номер на координаторе сети.
        /// </summary>
        public int NumberOnCoordinator { get; private set; }

        /// <summary>
        /// Null when the tunnel count is not known. It is settable, unlike the other node fields.
        /// </summary>
        public int? TunnelCount { get; set; }
    }
}
