using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
    /// Типы параметров состояния связи между двумя объектами
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    public enum LinkStatus : int
    {
        /// блокирующие правила
        [EnumMember]
        Enabled = 0,
        /// доверяющие правила на узле, рядом с которым находится замок
        [EnumMember]
        DisabledInTrustedNetwork = 1,
        /// доверяющее правило не на узле, рядом с которым находится замок
        [EnumMember]
        DisabledInOwnNetwork = 2,
        /// блокирующие правила на узле, рядом с которым находится замок
        [EnumMember]
        EnabledInTrustedNetwork = 3,
        /// блокирующие правила не на узле, рядом с которым находится замок
        [EnumMember]
        EnabledInOwnNetwork = 4,
        /// Не установлены (абсолютостоящие)
        [EnumMember]
        NotSet = 5,
        /// Пользователь зарегистрирован (связь задана регистрацией)
        [EnumMember]
        UserIsRegistered = 6,
    }
}
