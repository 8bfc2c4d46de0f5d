using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Requests
{
    [DataContract(Namespace = "http://winncc.example")]
    public class InitialNetworkExportRequest : BaseRequest
    {
        public InitialNetworkExportRequest(int networkNumber, int ownGateCoordinatorId, string networkName, string networkDescription, string comment, IEnumerable<int> exportedObjects, Guid sessionId)
        {
            // The other values are stored as passed in, and the strings may be null. Every setter
            // except Comment's is private, so these values are fixed after construction.
            OwnGateCoordinatorId = ownGateCoordinatorId;
            NetworkName = networkName;
            NetworkDescription = networkDescription;
            NetworkNumber = networkNumber;
            Comment = comment;
            SessionId = sessionId;
            // Copied into a new list, so the request does not follow later changes to the source;
            // null gives an empty list instead of null.
            ExportedObjects = exportedObjects == null ? new List<int>() : new List<int>(exportedObjects);
        }

        #region Свойства
        /// <summary>
        /// Примечание
        /// </summary>
        [DataMember]
        public string Comment { get; set; }

        /// <summary>
        /// Список идентификаторов объектов, которые необходимо экспортировать.
        /// </summary>
        [DataMember]
        public List<int> ExportedObjects { get; private set; }

        /// <summary>
        /// Описание первоначальной доверенной сети.
        /// </summary>
        [DataMember]
        public string NetworkDescription { get; private set; }

        /// <summary>
        /// Имя первоначальной доверенной сети
        /// </summary>
        [DataMember]
        public string NetworkName { get; private set; }

        /// <summary>
        /// Номер первоначальной доверенной сети.
        /// </summary>
        [DataMember]
        public int NetworkNumber { get; private set; }

        /// <summary>
        /// Идентификатор собственного координатора.
        /// </summary>
        [DataMember]
        public int OwnGateCoordinatorId { get; private set; }

        /// <summary>
        /// Идентификатор сессии.
        /// </summary>
        [DataMember]
        public Guid SessionId { get; private set; } 
        #endregion
    }

}
