namespace Lantevan.WinNcc.EventHandling.Common
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Тип детализации
    /// </summary>
    [DataContract(Namespace = "http://eventhandling.lantevan.ru")]
    public enum DetailType
    {
        /// <summary>
        /// Сообщение
        /// </summary>
        [EnumMember]
        Message = 0,

        /// <summary>
        /// Закончившийся этап
        /// </summary>
        [EnumMember]
        CompletedStep = 1,

        /// <summary>
        /// Следующий этап
        /// </summary>
        [EnumMember]
        NextStep = 2
    }
}
