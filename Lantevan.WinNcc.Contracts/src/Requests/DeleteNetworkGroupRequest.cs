/*
 * Names network groups to delete by id, together with a DeleteLinks flag. The constructor stores
 * the id sequence by reference and the flag as given, and both properties have public setters.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Requests
{
    [DataContract(Namespace = "http://winncc.example")]
    public class DeleteNetworkGroupRequest : BaseRequest
    {
        public DeleteNetworkGroupRequest(IEnumerable<int> networkGroupIds, bool deleteLinks)
        {
            NetworkGroupIds = networkGroupIds;
            DeleteLinks = deleteLinks;
        }

        #region Свойства
        [DataMember]
        public bool DeleteLinks { get; set; }

        [DataMember]
        public IEnumerable<int> NetworkGroupIds { get; set; } 
        #endregion
    }
}
