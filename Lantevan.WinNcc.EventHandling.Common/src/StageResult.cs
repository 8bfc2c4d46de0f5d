namespace Lantevan.WinNcc.EventHandling.Common
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Результат выполнения этапа
    /// </summary>
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    public enum StageResult
    {
        /// <summary>
        /// Стадия завершилась неудачно
        /// </summary>
        [EnumMember]
        Failed = 0,

        /// <summary>
        /// Стадия успешно выполнена
        /// </summary>
        [EnumMember]
        Successful = 1
    }
}
