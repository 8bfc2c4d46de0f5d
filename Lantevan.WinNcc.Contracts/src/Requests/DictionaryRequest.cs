/*
 * A batch request of DictionaryNodeDto items, with options for a delayed update, target network
 * groups and an update time.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Requests
{
    [DataContract(Namespace = "http://winncc.example")]
    public class DictionaryRequest : BatchRequest<DictionaryNodeDto>
    {
        public DictionaryRequest():base()
        {
            // A new instance sets UpdateTime to one day before the current local time, so 10:00
            // now gives 10:00 on the previous day. DataContractSerializer does not run this
            // constructor, so a received instance takes its values from the message instead.
            UpdateTime = DateTime.Now.AddDays(-1);
            DelayUpdate = false;
            NetworkGroups = new List<NetworkGroupDto>();
        }

        #region Свойства
        [DataMember]
        public bool DelayUpdate { get; set; }

        [DataMember]
        public List<NetworkGroupDto> NetworkGroups { get; set; }

        [DataMember]
        public bool SendToNodesWithAnySummaryKeyInfoStateExceptNotReadyToSend { get; set; }

        [DataMember]
        public DateTime UpdateTime { get; set; }
        #endregion

    }
}
