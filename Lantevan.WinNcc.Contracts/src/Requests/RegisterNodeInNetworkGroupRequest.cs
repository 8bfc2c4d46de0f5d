/*
 * Registers node ids in a set of group ids, with a GroupSide flag.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Requests
{
    [DataContract(Namespace = "http://winncc.example")]
    public class RegisterNodeInNetworkGroupRequest : BaseRequest
    {
        /// <summary>
        /// The parameters come in the order groups, then nodes, while the assignments set nodes
        /// first. Each property still gets its own argument, and both sequences are kept uncopied.
        /// </summary>
        public RegisterNodeInNetworkGroupRequest(IEnumerable<int> groupIds, IEnumerable<int> networkNodeIds, bool groupSide)
        {
            NetworkNodes = networkNodeIds;
            NetworkGroups = groupIds;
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
