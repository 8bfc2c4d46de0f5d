using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.FirewallSettings
{
    /// <summary>
    /// Расположение сетевого узла в отношении наличия межсетевых экранов.
    /// </summary>
    [DataContract]
    public enum NetworkNodeDisposition
    {
        /// <summary>
        /// Характеристика не определена.
        /// </summary>
        [EnumMember]
        NotSet = 0,

        /// <summary>
        /// В одной локальной сети без внутреннего межсетевого экрана.
        /// </summary>
        [EnumMember]
        InOneLocalNetwork = 1,

        /// <summary>
        /// За внутренним межсетевым экраном.
        /// </summary>
        [EnumMember]
        DividedByFirewall = 2
    }
}
