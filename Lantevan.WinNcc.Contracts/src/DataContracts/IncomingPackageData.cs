using System;
using System.IO;
using System.ServiceModel;

namespace Lantevan.WinNcc.Contracts.DataContracts
{
    /// <summary>
    /// Данные входящего пакета
    /// </summary>
    [MessageContract]
    public class IncomingPackageData
    {
        public IncomingPackageData()
        {
            // Each package message gets its own request id. The body is a stream, so the envelope
            // file name and session id must travel as headers.
            RequestId = Guid.NewGuid();
        }

        /// <summary>
        /// Содержимое пакета
        /// </summary>
        [MessageBodyMember(Order = 1)]
        public Stream Content
        {
            get;
            set;
        }

        /// <summary>
        /// Идентификатор запроса
        /// </summary>
        [MessageHeader(MustUnderstand = true)]
        public Guid RequestId { get; private set; }

        /// <summary>
        /// Идентификатор сессии
        /// </summary>
        [MessageHeader(MustUnderstand = true)]
        public Guid SessionId { get; set; }

        /// <summary>
        /// Имя файла конверта
        /// </summary>
        [MessageHeader(MustUnderstand = true)]
        public string EnvelopeFileName { get; set; }
    }
}
