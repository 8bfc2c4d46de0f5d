using System;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
    /// <summary>
    /// Тип сетевого узла шаблона обобщенного сетевого узла.
    /// </summary>
    [Flags]
    [DataContract]
    public enum TemplateNodeType
    {
        /// <summary>
        /// Клиент.
        /// </summary>
        [EnumMember]
        [ResourceDescription("clientsOnly")]
        Workstation = 1,

        /// <summary>
        /// Координатор.
        /// </summary>
        [EnumMember]
        [ResourceDescription("coordinatorsOnly")]
        Coordinator = 2,

        /// <summary>
        /// Оконечный узел.
        /// </summary>
        [EnumMember]
        [ResourceDescription("endpointsOnly")]
        Endpoint = 4,

        /// <summary>
        /// Любой тип.
        /// </summary>
        [EnumMember]
        [ResourceDescription("anyNetworkNodes")]
        Any = Workstation | Coordinator | Endpoint
    }
}
