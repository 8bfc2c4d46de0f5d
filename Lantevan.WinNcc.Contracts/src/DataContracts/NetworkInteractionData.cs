using System;
using System.IO;
using System.ServiceModel;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts.DataContracts
{
    /// <summary>
    /// Данные веб-кэша для взаимодействия с модулем управления сетью
    /// </summary>
    [MessageContract]
    public class NetworkInteractionData
    {
        public NetworkInteractionData()
        {
            // A new request id per instance, with no public setter. Every header is
            // MustUnderstand, so a receiver that cannot handle any one of them rejects the
            // message.
            RequestId = Guid.NewGuid();
        }

        /// <summary>
        /// Данные веб-кэша для взаимодействия с модулем управления сетью
        /// </summary>
        [MessageBodyMember(Order = 1)]
        public Stream Content
        {
            get;
            set;
        }

        /// <summary>
        /// Тип загружаемых данных
        /// </summary>
        [MessageHeader(MustUnderstand = true)]
        public LoadType LoadType { get; set; }

        /// <summary>
        /// Имя
        /// </summary>
        [MessageHeader(MustUnderstand = true)]
        public string Name { get; set; }

        /// <summary>
        /// Идентификатор запроса
        /// </summary>
        [MessageHeader(MustUnderstand = true)]
        public Guid RequestId { get; private set; }

        /// <summary>
        /// Искомый номер закупки
        /// </summary>
        [MessageHeader(MustUnderstand = true)]
        public int RequiredNetworkNumber { get; set; }

        /// <summary>
        /// Идентификатор сессии
        /// </summary>
        [MessageHeader(MustUnderstand = true)]
        public Guid SessionId { get; set; }
    }
}
