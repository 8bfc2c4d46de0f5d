namespace Lantevan.WinNcc.Edm.NHibernate
{
    /// <summary>
    /// Информация об узле сети, преобразуемая к
    /// отправке в клиент для веба.
    /// </summary>
    /// <threadsafety static="true" instance="false" />
    public class NetworkNodeInfo
    {
        /// <summary>
        /// Конструктор класса <see cref="NetworkNodeInfo"/>.
        /// </summary>
        public NetworkNodeInfo()
        {
            // NOP
        }

        /// <summary>
        /// Конструктор класса <see cref="NetworkNodeInfo"/>.
        /// </summary>
        /// <param name="networkNode">Сетевой узел.</param>
        public NetworkNodeInfo(NetworkNode networkNode)
        {
            // Both coordinator numbers are computed by the node's methods rather than read from
            // properties, so each one is captured once, when this summary is built.
            this.NumberOnCoordinator = networkNode.GetNumberOnCoordinator();
            this.CoordinatorNumber = networkNode.GetCoordinatorNumber();
            // Only plain values are copied, with no entity references, so the summary can be sent
            // to the web client without touching the NHibernate session.
            this.InnerNetworkIdentifier = networkNode.InnerNetworkIdentifier;
            this.NetworkNumber = networkNode.NetworkNumber;
            this.Name = networkNode.Name;
            // The node's database Id is kept so the client can refer back to the node.
            this.NetworkNodeId = networkNode.Id;
        }

        /// <summary>
        /// Номер узла у координатора.
        /// </summary>
        public int CoordinatorNumber { get; set; }

        /// <summary>
        /// Внутренний номер ЛВС.
        /// </summary>
        public int InnerNetworkIdentifier { get; set; }

        /// <summary>
        /// Номер ЛВС.
        /// </summary>
        public int NetworkNumber { get; set; }

        /// <summary>
        /// Номер узла у координатора, присвоенный в сети SNA.
        /// </summary>
        public int NumberOnCoordinator { get; set; }

        /// <summary>
        /// Название узла.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Id сетевого узла.
        /// </summary>
        public int NetworkNodeId { get; set; }
    }
}
