/*
 * Actions on barrier keys. The values are explicit, so reordering the members leaves the numbers
 * unchanged.
 */
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
    /// <summary>
    /// Типы действий для барьерных ключей КА
    /// </summary>
    [DataContract(Namespace = Constants.WinNccNamespace)]
    public enum ActionTypeForKca
    {
        [EnumMember]
        Add = 1,

        /// <summary>
        /// Delete holds 0, which makes it the default value of an unset field.
        /// </summary>
        [EnumMember]
        Delete = 0,

        [EnumMember]
        Modify = 2,

        [EnumMember]
        CreateKeys = 3,

        [EnumMember]
        CreateDistributive = 4
    }
}
