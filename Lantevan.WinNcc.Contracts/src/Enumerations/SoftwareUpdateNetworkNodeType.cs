using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
    /// <summary>
    /// Тип сетевого узла, на который передается программное обновление.
    /// </summary>
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    public enum SoftwareUpdateNetworkNodeType
    {
        /// <summary>
        /// Рабочая станция
        /// </summary>
        [EnumMember]
        Workstation = 1,
        
        /// <summary>
        /// Координатор
        /// </summary>
        [EnumMember]
        Coordinator = 2,
        
        /// <summary>
        /// Любой
        /// </summary>
        [EnumMember]
        Any = 3,

        /// <summary>
        /// Оконечный узел
        /// </summary>
        [EnumMember]
        Endpoint = 4
    }
}
