using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.FirewallSettings
{
    /// <summary>
    /// Тип сетевого узла.
    /// </summary>
    [DataContract]
    public enum NodeType
    {
        /// <summary>
        /// Тип - координатор
        /// </summary>
        [EnumMember]
        Coordinator = 0,

        /// <summary>
        /// Тип - рабочая станция
        /// </summary>
        [EnumMember]
        Workstation = 1,

        /// <summary>
        /// Тип - рабочая станция, находящаяся за IP-сервером.
        /// </summary>
        [EnumMember]
        WorkstationBehindIPServer = 2,

        /// <summary>
        /// Тип - оконечная станция.
        /// </summary>
        [EnumMember]
        Endpoint = 3
    }
}
