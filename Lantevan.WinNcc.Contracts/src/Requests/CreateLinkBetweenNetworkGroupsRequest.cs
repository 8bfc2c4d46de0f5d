/*
 * Describes links from one network group, NetworkGroupFrom, to the groups in NetworkGroupsTo. Both
 * values are stored directly, and the target sequence is not copied, so later changes to a list
 * passed in show up here.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Requests
{
    [DataContract(Namespace = "http://winncc.example")]
    public class CreateLinkBetweenNetworkGroupsRequest : BaseRequest
    {
        public CreateLinkBetweenNetworkGroupsRequest(int networkGroupFrom, IEnumerable<int> networkGroupsTo)
        {
            NetworkGroupFrom = networkGroupFrom;
            NetworkGroupsTo = networkGroupsTo;
        }

        #region Свойства
        [DataMember]
        public int NetworkGroupFrom { get; set; }

        [DataMember]
        public IEnumerable<int> NetworkGroupsTo { get; set; } 
        #endregion
    }
}
