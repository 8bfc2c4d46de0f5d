using System;

namespace Lantevan.WinNcc.Contracts.Requests
{
    /// <summary>
    /// конверт запроса на действие над данными
    /// </summary>
    [Serializable]
    [System.ServiceModel.MessageContract]
    public class EnvelopeRecordContentRequest : IRequest
    {
        /// <summary>
        /// конструктор запроса
        /// </summary>
        public EnvelopeRecordContentRequest()
        {
            // Every new envelope gets a fresh identifier. RequestId has no MessageHeader
            // attribute, unlike the two other members.
            RequestId = Guid.NewGuid();
        }

        /// <summary>
        /// идентификатор контейнера
        /// </summary>
        [System.ServiceModel.MessageHeader(MustUnderstand = true)]
        public int EnvelopeRecordContentId { get; set; }

        /// <summary>
        /// Идентификатор запроса
        /// </summary>
        public Guid RequestId { get; set; }

        /// <summary>
        /// идентификатор сессии
        /// </summary>
        [System.ServiceModel.MessageHeader(MustUnderstand = true)]
        public Guid SessionId { get; set; }
    }
}
