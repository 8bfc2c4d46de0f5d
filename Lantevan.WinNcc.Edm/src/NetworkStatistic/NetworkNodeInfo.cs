namespace Lantevan.WinNcc.Edm.NetworkStatistic
{
    using Lantevan.WinNcc.Contracts;

    /// <summary>
    /// Сведения о сетевом узле собственной сети для отчета о структуре сети.
    /// </summary>
    public class NetworkNodeInfo
    {
        /// <summary>
        /// Идентификатор узла в БД.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Название узла.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Внутренний номер узла в сети.
        /// </summary>
        public int InnerNetworkIdentifier { get; set; }

        /// <summary>
        /// Номер сети.
        /// </summary>
        public int NetworkNumber { get; set; }

        /// <summary>
        /// Тип узла (координатор, клиент, оконечный пункт).
        /// </summary>
        public DomainModel DomainModel { get; set; }

        /// <summary>
        /// Возвращает идентификатор ViPNet узла: номер сети и внутренний номер, по четыре hex-цифры.
        /// </summary>
        public string GetViPNetIdentifier()
        {
            return string.Format("{0:X4}{1:X4}", NetworkNumber, InnerNetworkIdentifier);
        }

        /// <summary>
        /// Показывает, может ли узел иметь туннели (как <see cref="NetworkNode.AllowTunnels"/>).
        /// </summary>
        public bool AllowTunnels()
        {
            return DomainModel == DomainModel.Coordinator || DomainModel == DomainModel.Endpoint;
        }
    }
}
