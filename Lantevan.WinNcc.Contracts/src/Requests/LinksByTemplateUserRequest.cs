/*
 * Names a user, a user template and a LinkTemplateType. There is no explicit constructor, so the
 * properties are set after the object is created.
 */
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts.Requests
{
    [DataContract(Namespace = "http://winncc.example")]
    public class LinksByTemplateUserRequest
        : BaseRequest
    {
        /// <summary>
        /// For UserId 5 and UserTemplateId 7, this produces "UserId : 5, UserTemplateID : 7
        /// ,LinkTemplateType : " followed by the enum value's name.
        /// </summary>
        public override string ToString()
        {
            return string.Format("UserId : {0}, UserTemplateID : {1} ,LinkTemplateType : {2}",
                                 UserId, UserTemplateId, LinkTemplateType);
        }

        #region Свойства
        [DataMember]
        public LinkTemplateType LinkTemplateType { get; set; }

        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public int UserTemplateId { get; set; } 
        #endregion
    }
}
