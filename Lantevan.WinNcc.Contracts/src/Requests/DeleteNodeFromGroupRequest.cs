/*
 * Identifies node ids to remove from a set of group ids, with a DeleteLinks flag and a GroupSide
 * flag.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Requests
{
    [DataContract(Namespace = "http://winncc.example")]
    public class DeleteNodeFromGroupRequest : BaseRequest
    {
        /// <summary>
        /// The two bool parameters follow the id sequences, deleteLinks first and then groupSide.
        /// Because they share a type, a swapped pair compiles unnoticed. The sequences are kept
        /// uncopied.
        /// </summary>
        public DeleteNodeFromGroupRequest(IEnumerable<int> networkGroupIds, IEnumerable<int> networkNodeIds, bool deleteLinks, bool groupSide)
        {
            NetworkGroupIds = networkGroupIds;
            NetworkNodeIds = networkNodeIds;
            DeleteLinks = deleteLinks;
            GroupSide = groupSide;
        }

        #region Свойства
        [DataMember]
        public bool DeleteLinks { get; set; }

        [DataMember]
        public bool GroupSide { get; set; }

        [DataMember]
        public IEnumerable<int> NetworkGroupIds { get; set; }

        [DataMember]
        public IEnumerable<int> NetworkNodeIds { get; set; } 
        #endregion
    }
}
