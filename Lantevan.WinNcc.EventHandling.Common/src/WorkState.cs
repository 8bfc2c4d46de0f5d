namespace Lantevan.WinNcc.EventHandling.Common
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Состояние работы
    /// </summary>
    [DataContract(Namespace = "http://eventhandling.lantevan.ru")]
    public enum WorkState
    {
        /// <summary>
        /// Изменение прогресса операции
        /// </summary>
        [EnumMember]
        ProgressChanged = 0,

        /// <summary>
        /// Начало работы операции
        /// </summary>
        [EnumMember]
        WorkStarted = 1,

        /// <summary>
        /// Завершение работы операции с успехом
        /// </summary>
        [EnumMember]
        WorkCompleted = 2,

        /// <summary>
        /// Прерывание работы операции
        /// </summary>
        [EnumMember]
        WorkAborted = 3
    }
}
