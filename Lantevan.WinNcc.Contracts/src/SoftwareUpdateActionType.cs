namespace Lantevan.WinNcc.Contracts
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Тип действия выполняемого над пакетом обновления
    /// </summary>
    [DataContract(Namespace = "http://winncc.example")]
    public enum SoftwareUpdateActionType
    {
        /// <summary>
        /// Пакет обновления создается
        /// </summary>
        [EnumMember]
        Create = 0,

        /// <summary>
        /// Пакет обновления готов к отправке
        /// </summary>
        [EnumMember]
        Sent = 1
    }
}
