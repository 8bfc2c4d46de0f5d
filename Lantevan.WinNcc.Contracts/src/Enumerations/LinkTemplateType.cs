using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
    /// тип шаблона связи
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    [System.Flags]
    public enum LinkTemplateType : int
    {
        /// пользователь
        [EnumMember]
        User = 1,
        /// служба
        [EnumMember]
        Division = 2,
        /// узел сети
        [EnumMember]
        Node = 4,
        /// все
        [EnumMember]
        All = User + Division
    }
}
