using System;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Requests
{
    /// <summary>
    /// Запрос на очистку последнего обработанного импорта доверенной сети.
    /// </summary>
    [DataContract(Namespace = "http://winncc.example")]
    public class ClearLastProcessedImportRequest : BaseRequest
    {
        /// <summary>
        /// Номер доверенной сети.
        /// </summary>
        [DataMember]
        public int NetworkNumber { get; set; }

        /// <summary>
        /// Идентификатор сессии клиента.
        /// </summary>
        [DataMember]
        public Guid SessionId { get; set; }
    }
}
