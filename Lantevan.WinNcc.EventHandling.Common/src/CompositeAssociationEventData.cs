/*
 * Composite event that adds an association type to the base class's identifier list and entity
 * type. All three come from the constructor and have private setters, so callers cannot reassign
 * them afterwards.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.EventHandling.Common
{
    [DataContract(Namespace = "http://eventhandling.lantevan.ru")]
    public class CompositeAssociationEventData : BaseCompositeEvent
    {
        public CompositeAssociationEventData(List<int> objectIdentifiers, AssociationType associationType,
            DomainModel entityType)
            : base(objectIdentifiers, entityType)
        {
            AssociationType = associationType;
        }

        [DataMember]
        public AssociationType AssociationType { get; private set; }
    }
}
