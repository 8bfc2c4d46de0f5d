using System;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Requests
{
    /// <summary>
    /// Запрос на отмену длительной операции.
    /// </summary>
    [DataContract(Namespace = "http://winncc.example")]
    public class CancelRequest : BaseRequest
    {
        public CancelRequest(Guid operationRequestId)
        {
            OperationRequestId = operationRequestId;
        }

        /// <summary>
        /// Идентификатор запроса отменяемой операции.
        /// </summary>
        [DataMember]
        public Guid OperationRequestId { get; set; }
    }
}
