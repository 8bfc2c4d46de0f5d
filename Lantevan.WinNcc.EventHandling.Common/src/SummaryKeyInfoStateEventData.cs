using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.EventHandling.Common
{
    /// <summary>
    /// Represents information about changing pocket registration certificate state.
    /// </summary>
    [DataContract(Namespace = "http://eventhandling.lantevan.ru")]
    public class SummaryKeyInfoStateEventData : BaseEventData
    {
        /// <summary>
        /// Passes a null message to the base, so this event carries no text of its own.
        /// </summary>
        public SummaryKeyInfoStateEventData(int objectId, DomainModel entityType)
            : base(null)
        {
            ObjectId = objectId;
            EntityType = entityType;
        }

        /// <summary>
        /// Gets the data entity type (Certificates or Distribution).
        /// </summary>
        [DataMember]
        public DomainModel EntityType { get; private set; }

        /// <summary>
        /// Gets the id of the object whose state is to change (typical registration certificate identifier)
        /// </summary>
        [DataMember]
        public int ObjectId { get; private set; }
    }
}
