using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.FirewallSettings
{
    /// <summary>
    /// Тип конфигурации.
    /// </summary>
    [DataContract]
    public enum ConfigurationType
    {
        /// <summary>
        /// Любая.
        /// </summary>
        [EnumMember]
        Any = 0,

        /// <summary>
        /// К0.
        /// </summary>
        [EnumMember]
        K0 = 1,

        /// <summary>
        /// К1.
        /// </summary>
        [EnumMember]
        K1 = 2,
    }
}
