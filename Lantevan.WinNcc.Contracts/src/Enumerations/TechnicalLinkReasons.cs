using System;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
    /// <summary>
    /// Причины таблицы межсетевых взаимодействий для объекта "Техническая связь".
    /// </summary>
    [Flags]
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    public enum TechnicalLinkReasons
    {
        /// <summary>
        /// Нет ошибок.
        /// </summary>
        [EnumMember]
        None = 0,

        /// <summary>
        /// Связь "Клиент - Координатор".
        /// </summary>
        [EnumMember]
        ClientToCoordinator = 1,

        /// <summary>
        /// Связь "НЦУ - Узел защиты".
        /// </summary>
        [EnumMember]
        NccToNode = 2,
        
        /// <summary>
        /// Наличие межсерверного канала.
        /// </summary>
        [EnumMember]
        InterserverChannel = 4,

        /// <summary>
        /// Связь "Оконечный узел - Координатор"
        /// </summary>
        [EnumMember]
        EndpointToCoordinator = 8,

        /// <summary>
        /// Связь "НЦУ - НЦУ"
        /// </summary>
        [EnumMember]
        NccToNcc = 16,

        /// <summary>
        /// Резервный шлюз в сеть.
        /// </summary>
        [EnumMember]
        NetworkGateway = 32,

        /// <summary>
        /// Различное значение IP-адреса для клиента и сервера IP-адресов сетей.
        /// </summary>
        [EnumMember]
        IpServerToClient = 64,
        
        /// <summary>
        /// Различие параметров межсетевого экрана.
        /// </summary>
        [EnumMember]
        FirewallSettings = 128,

        /// <summary>
        /// Потенциальное 2-х сетевое взаимодействие между рабочими станциями в случае, если определен сервер IP-адресов.
        /// </summary>
        [EnumMember]
        NetworkGroup = 256,

        /// <summary>
        /// Нарушение условий функционирования сети при использовании DNS-серверов.
        /// </summary>
        [EnumMember]
        DnsServer = 512,

        /// <summary>
        /// Нарушение условий функционирования сети при использовании WINS-серверов.
        /// </summary>
        [EnumMember]
        WinsServer = 1024,

        /// <summary>
        /// Связь "Сервер IP-адресов (отправитель ЦМ) - Оконечный узел (Получатель ЦМ)"
        /// </summary>
        [EnumMember]
        IpServerToEndpoint = 2048,
        [EnumMember]
        PhysicalLink = 4096,

        [EnumMember]
        NetworkAccessing = 8192,

        [EnumMember]
        WorkstationsMerged = 16384,

        [EnumMember]
        WorkstationsFromFirstNetworkMergedWithSecondNetwork = 32768,

        [EnumMember]
        NodesFromFirstNetworkConnectedToNetworkNodesFromSecondNetwork = 65536
    }
}
