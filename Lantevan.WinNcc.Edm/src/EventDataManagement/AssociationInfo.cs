/*
 * Records one link between two entities: the linked pair, the association and relation types, and
 * the event kind. EntityStateEntry.Add builds these and keeps them in its Associations list until
 * ClearState. Only RelationType can change after construction, and the event kind can never be
 * Modified.
 */
namespace Lantevan.WinNcc.Edm.EventDataManagement
{
    using System;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.DataContracts;
    using Lantevan.WinNcc.Contracts.Enumerations;

    using Lantevan.WinNcc.Edm.Properties;

    public class AssociationInfo
    {
        /// <summary>
        /// Backing field for EventType, written only through its guarded setter.
        /// </summary>
        private DomainEventType domainEventType;
        public AssociationInfo(INccEntity2 left, INccEntity2 right, AssociationType associationType, RelationType relationType, DomainEventType eventType)
        {
            this.Left = left;
            this.Rigth = right;
            this.AssociationType = associationType;
            this.RelationType = relationType;
            // Goes through the EventType setter, so passing DomainEventType.Modified makes the
            // constructor throw ArgumentException and no instance is created.
            this.EventType = eventType;
        }

        /// <summary>
        /// Тип связи между объектами
        /// </summary>
        public AssociationType AssociationType { get; private set; }

        /// <summary>
        /// Тип события ассоциации
        /// </summary>
        public DomainEventType EventType
        {
            get
            {
                return this.domainEventType;
            }

            private set
            {
                if (value == DomainEventType.Modified)
                {
                    throw new ArgumentException(Resources.AssociationActionTypeCouldNotBeEqualToChanged);
                }

                domainEventType = value;
            }
        }

        /// <summary>
        /// Объект ассоциации
        /// </summary>
        public INccEntity2 Left { get; private set; }

        /// <summary>
        /// Тип отношения между объектами
        /// </summary>
        public RelationType RelationType { get; set; }

        /// <summary>
        /// Субъект ассоциации
        /// </summary>
        public INccEntity2 Rigth { get; private set; }
    }
}
