using System;
using System.ServiceModel;

namespace Lantevan.WinNcc.Contracts.DataContracts
{
    /// <summary>
    /// Данные с лицензионными параметрами
    /// </summary>
    [MessageContract]
    public class LicenseContent
    {
        public LicenseContent()
        {
            // Each message instance gets a new request id at creation. The private setter stops
            // senders from reusing an id; both id headers are MustUnderstand, so the receiver must
            // process them.
            RequestId = Guid.NewGuid();
        }

        /// <summary>
        /// Данные с лицензионными параметрами
        /// </summary>
        [MessageBodyMember(Order = 1)]
        public byte[] Content
        {
            get;
            set;
        }

        /// <summary>
        /// Признак, что лицензия загружается впервые
        /// </summary>
        [MessageHeader]
        public bool IsFirstLoad { get; set; }

        /// <summary>
        /// Номер закупки
        /// </summary>
        [MessageHeader]
        public int NetworkNumber { get; set; }

        /// <summary>
        /// Идентификатор запроса с лицензионными параметрами
        /// </summary>
        [MessageHeader(MustUnderstand = true)]
        public Guid RequestId { get; private set; }

        /// <summary>
        /// Идентификатор сессии
        /// </summary>
        [MessageHeader(MustUnderstand = true)]
        public Guid SessionId { get; set; }
    }
}
