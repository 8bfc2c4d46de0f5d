/*
 * Pairs a set of network group ids with a set of node ids and a GroupSide flag for a link-creation
 * request. The constructor keeps the caller's sequences as they are, so a lazy query passed in is
 * enumerated only later, when the request is serialized or read.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Requests
{
    [DataContract(Namespace = "http://winncc.example")]
    public class CreateLinkBetweenNetworkGroupsAndNodesRequest : BaseRequest
    {
        public CreateLinkBetweenNetworkGroupsAndNodesRequest(IEnumerable<int> networkGroups, IEnumerable<int> networkNodes, bool groupSide)
        {
            NetworkNodes = networkNodes;
            NetworkGroups = networkGroups;
            GroupSide = groupSide;
        }

        #region Свойства
        [DataMember]
        public bool GroupSide { get; set; }

        [DataMember]
        public IEnumerable<int> NetworkGroups { get; set; }

        [DataMember]
        public IEnumerable<int> NetworkNodes { get; set; } 
        #endregion
    }
}
