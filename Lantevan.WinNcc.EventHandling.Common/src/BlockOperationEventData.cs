using System;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.EventHandling.Common
{
    /// <summary>
    /// Reports a status update of a block operation; the message is an overridable member that this
    /// class stores and serializes itself.
    /// </summary>
    [DataContract(Namespace = "http://eventhandling.lantevan.ru")]
    public class BlockOperationEventData : BaseEventData
    {
        /// <summary>
        /// Gets or sets the block operation type.
        /// </summary>
        [DataMember]
        public BlockOperationType BlockOperationType { get; set; }

        /// <summary>
        /// Gets or sets the message, if any, that describes the parameters of the block operation.
        /// </summary>
        [DataMember]
        public override string Message { get; set; }

        /// <summary>
        /// Gets or sets the point in time of the block operation status update.
        /// </summary>
        [DataMember]
        public DateTime UpdateDateTime { get; set; }
    }
}
