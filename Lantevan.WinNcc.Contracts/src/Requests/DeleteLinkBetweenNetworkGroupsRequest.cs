/*
 * Holds one source network group, a set of target groups and a DeleteLinksBetweenNodes flag for a
 * delete request, with each value stored as passed.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Requests
{
    [DataContract(Namespace = "http://winncc.example")]
    public class DeleteLinkBetweenNetworkGroupsRequest : BaseRequest
    {
        /// <summary>
        /// networkGroupsTo is kept as the same sequence object, so it is enumerated only when the
        /// request is serialized or read, not when it is built.
        /// </summary>
        public DeleteLinkBetweenNetworkGroupsRequest(int networkGroupFrom, IEnumerable<int> networkGroupsTo, bool deleteLinksBetweenNodes)
        {
            NetworkGroupsTo = networkGroupsTo;
            NetworkGroupFrom = networkGroupFrom;
            DeleteLinksBetweenNodes = deleteLinksBetweenNodes;
        }

        #region Свойства
        [DataMember]
        public bool DeleteLinksBetweenNodes { get; set; }

        [DataMember]
        public int NetworkGroupFrom { get; set; }

        [DataMember]
        public IEnumerable<int> NetworkGroupsTo { get; set; } 
        #endregion
    }
}
