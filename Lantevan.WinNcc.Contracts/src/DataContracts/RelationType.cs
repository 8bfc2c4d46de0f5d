/*
 * Kinds of relation between objects, serialized by member name under the WinNcc namespace.
 */
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.DataContracts
{
    [DataContract(Namespace = Constants.WinNccNamespace)]
    public enum RelationType
    {
        /// <summary>
        /// None is 0, so an unset field reads as None.
        /// </summary>
        [EnumMember]
        None,
        [EnumMember]
        OneToOne,
        [EnumMember]
        ManyToOne,
        [EnumMember]
        ManyToMany,
    }
}
