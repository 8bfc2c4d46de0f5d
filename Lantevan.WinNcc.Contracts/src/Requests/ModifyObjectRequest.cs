/*
 * Defines a request that carries DTOs to modify, and two subtypes that reuse its constructor, one
 * of which adds a RenameUser flag. It also defines a separate user modification request that
 * derives from BaseRequest directly. The list-based requests copy the incoming sequence into a new
 * list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Requests
{
    [DataContract(Namespace = "http://winncc.example")]
    public class ModifyObjectRequest
        : BaseRequest
    {
        public ModifyObjectRequest(IEnumerable<BaseDto> objects)
        {
            // new List copies the sequence, so a null argument throws ArgumentNullException, and
            // the request does not follow later changes to the source.
            ObjectsToModify = new List<BaseDto>(objects);
        }

        #region Свойства
        [DataMember]
        public List<BaseDto> ObjectsToModify { get; set; } 
        #endregion
    }

    [DataContract(Namespace = "http://winncc.example")]
    public class ModifyDnsSegmentRequest : ModifyObjectRequest
    {
        public ModifyDnsSegmentRequest(IEnumerable<BaseDto> objects)
            : base(objects)
        {
        }
    }


    [DataContract(Namespace = "http://winncc.example")]
    public class ModifyNetworkNodeRequest : ModifyObjectRequest
    {
        public ModifyNetworkNodeRequest(IEnumerable<BaseDto> objects)
            : base(objects)
        {
        }

        #region Свойства
        [DataMember]
        public bool RenameUser { get; set; } 
        #endregion
    }

    /// <summary>
    /// Has no constructor, so User stays null and RenameWorkstation stays false until they are
    /// assigned.
    /// </summary>
    [DataContract(Namespace = "http://winncc.example")]
    public class ModifyUserRequest
        : BaseRequest
    {
        #region Свойства
        [DataMember]
        public bool RenameWorkstation { get; set; }

        [DataMember]
        public UserDto User { get; set; } 
        #endregion
    }
}
