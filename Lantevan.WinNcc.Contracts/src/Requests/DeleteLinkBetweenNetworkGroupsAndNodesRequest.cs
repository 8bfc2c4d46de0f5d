/*
 * Combines the group and node id sets with two flags, DeleteLinksBetweenNodes and GroupSide, for a
 * link-deletion request. The constructor assigns all four values unchanged, and it stores the id
 * sequences by reference without copying them.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Requests
{
    [DataContract(Namespace = "http://winncc.example")]
    public class DeleteLinkBetweenNetworkGroupsAndNodesRequest : BaseRequest
    {
        public DeleteLinkBetweenNetworkGroupsAndNodesRequest(IEnumerable<int> networkGroups,
                                                             IEnumerable<int> networkNodes,
                                                             bool deleteLinksBetweenNodes,
                                                             bool groupSide)
        {
            NetworkNodes = networkNodes;
            NetworkGroups = networkGroups;
            DeleteLinksBetweenNodes = deleteLinksBetweenNodes;
            GroupSide = groupSide;
        }

        #region Свойства
        /// <summary>
        /// The constructor takes this flag as its third argument and GroupSide as its fourth. Both
        /// are bool, so swapping them at a call site still compiles and silently changes the
        /// meaning.
        /// </summary>
        [DataMember]
        public bool DeleteLinksBetweenNodes { get; set; }

        [DataMember]
        public bool GroupSide { get; set; }

        [DataMember]
        public IEnumerable<int> NetworkGroups { get; set; }

        [DataMember]
        public IEnumerable<int> NetworkNodes { get; set; } 
        #endregion
    }
}
