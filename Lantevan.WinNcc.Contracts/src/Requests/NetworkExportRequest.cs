/*
 * Defines three requests: one for exporting networks, one that addresses a single network through
 * message headers, and one for removing networks in a batch. The export request is a data
 * contract, and either of its constructors leaves the list of network numbers non-null. The
 * network request is a message contract that gives itself a new request id when created.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Lantevan.WinNcc.Contracts.Requests
{
    [DataContract(Namespace = "http://winncc.example")]
    public class NetworkExportRequest : BaseRequest
    {
        public NetworkExportRequest(Guid sessionId, IEnumerable<int> networkNumbers)
        {
            // A null sequence becomes an empty list. Otherwise the numbers are copied, so {3, 7}
            // yields a two-item list that does not track the source.
            NetworkNumbers = networkNumbers == null ? new List<int>() : new List<int>(networkNumbers);
            SessionId = sessionId;
        }

        public NetworkExportRequest(Guid sessionId, int networkNumber)
        {
            // Covers the single-network case: number 5 becomes the one-element list {5}.
            NetworkNumbers = new List<int> { networkNumber };
            SessionId = sessionId;
        }




        #region Свойства
        /// <summary>
        /// Neither constructor assigns Comment, and its setter is private, so a request built in
        /// code carries null here.
        /// </summary>
        [DataMember]
        public string Comment { get; private set; }
        [DataMember]
        public List<int> NetworkNumbers { get; private set; }

        [DataMember]
        public Guid SessionId { get; private set; } 
        #endregion
    }

    /// <summary>
    /// запрос на создание новой доверенной сети в системе
    /// </summary>
    [Serializable]
    [System.ServiceModel.MessageContract]
    public class NetworkRequest : IRequest
    {
        /// <summary>
        /// конструктор запроса
        /// </summary>
        public NetworkRequest()
        {
            // Each construction gets its own random Guid. Because the setter is private, callers
            // outside the class cannot replace the id.
            RequestId = Guid.NewGuid();
        }




        /// <summary>
        /// номер доверенной сети которой нужно удалить из системы
        /// </summary>
        [System.ServiceModel.MessageHeader(MustUnderstand = true)]
        public int NetworkNumber { get; set; }

        /// <summary>
        /// Идентификатор запроса
        /// </summary>
        [System.ServiceModel.MessageHeader(MustUnderstand = true)]
        public Guid RequestId { get; private set; }

        /// <summary>
        /// идентификатор сессии
        /// </summary>
        [System.ServiceModel.MessageHeader(MustUnderstand = true)]
        public Guid SessionId { get; set; }
    }

    /// <summary>
    /// A batch of NetworkRemovalQuery items with no members of its own.
    /// </summary>
    [DataContract(Namespace = "http://winncc.example")]
    public class NetworkRemovalRequest : BatchRequest<QueryObject.NetworkRemovalQuery>
    {
    }
}
