namespace Lantevan.WinNcc.Contracts
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Тип операции, выполняемой над пакетом экспорта
    /// </summary>
    [Flags]
    [DataContract(Namespace = "http://winncc.example")]
    public enum ExportOperationType
    {
        /// <summary>
        /// Создание пакета экспорта
        /// </summary>
        [EnumMember]
        Create = 0x01,

        /// <summary>
        /// Отправка пакета экспорта через МФТП
        /// </summary>
        [EnumMember]
        SendViaMftp = 0x04,

        /// <summary>
        /// Первоначальная выгрузка данных для сети назначения
        /// </summary>
        [EnumMember]
        InitialUpload = 0x08,

        /// <summary>
        /// Отложенная отправка обновления классификатора
        /// </summary>
        [EnumMember]
        PostponedClassifierUpdateSending = 0x10
    }
}
