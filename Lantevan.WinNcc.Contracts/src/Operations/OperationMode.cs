/*
 * Lists operation modes numbered from 1, each paired with a ResourceDescription key and serialized
 * by member name.
 */
using System;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Operations
{
    [Serializable]
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    public enum OperationMode
    {
        /// <summary>
        /// Numbering starts at 1, so default(OperationMode), which is 0, matches no named member.
        /// </summary>
        [EnumMember]
        [ResourceDescription("create")]
        Create = 1,

        [EnumMember]
        [ResourceDescription("update")]
        Update = 2,

        [EnumMember]
        [ResourceDescription("delete")]
        Delete = 3,

        [EnumMember]
        [ResourceDescription("retrieve")]
        Retrieve = 4,

        [EnumMember]
        [ResourceDescription("createAssociation")]
        CreateAssociation = 5,

        [EnumMember]
        [ResourceDescription("deleteAssociation")]
        DeleteAssociation = 6
    }
}
