using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.QueryObjects
{
    /// <summary>
    /// Kind of change applied to an object; Nothing (0) is the default value.
    /// </summary>
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    public enum ActionType
    {
        /// <summary>
        /// A serialized zero decodes as Nothing.
        /// </summary>
        [EnumMember]
        Nothing = 0,

        /// <summary>
        /// The object is added.
        /// </summary>
        [EnumMember]
        Add = 1,

        /// <summary>
        /// The object is deleted.
        /// </summary>
        [EnumMember]
        Delete = 2,

        /// <summary>
        /// The object is modified.
        /// </summary>
        [EnumMember]
        Modify = 3,
        /// <summary>
        /// Объект создан и затем изменен в том же запросе.
        /// </summary>
        [EnumMember]
        CreateAndUpdate = 4,
        /// <summary>
        /// Объект создан копированием существующего.
        /// </summary>
        [EnumMember]
        Copy = 5
    }
}
