/*
 * Builds items for a many-to-one association: an association item for the left entity is always
 * produced, carrying the association's own event type, and the right entity adds a Modified object
 * item only when ShouldCreateEventData allows it.
 */
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Edm.EventDataManagement
{
	class ManyToOneBufferItemsBuilder : AssociationBufferItemsBuilder
	{
		public ManyToOneBufferItemsBuilder(AssociationInfo association)
			: base(association)
		{
		}

		public override IEnumerable<EventBufferItem> GetBufferItems()
		{
			var items = new List<EventBufferItem>
			            	{
			            		new AssociationBufferItem(Association.Left, Association.EventType, Association.AssociationType,
			            			GetProperties(Association.Left))
			            	};
			if (ShouldCreateEventData(Association.Rigth))
			{
				items.Add(new ObjectBufferItem(Association.Rigth, DomainEventType.Modified, GetProperties(Association.Rigth)));
			}

			return items;
		}
	}
}
