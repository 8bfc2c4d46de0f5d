/*
 * Builds items for a one-to-one association by reporting each side as a separately Modified
 * object, so the result holds zero, one or two items, with the left side first.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Edm.EventDataManagement
{
	class OneToOneBufferItemsBuilder : AssociationBufferItemsBuilder
	{
		public OneToOneBufferItemsBuilder(AssociationInfo association)
			: base(association)
		{
		}

		public override IEnumerable<EventBufferItem> GetBufferItems()
		{
			Collection<EventBufferItem> items = new Collection<EventBufferItem>();
			INccEntity2 left = Association.Left;
			// Each side is checked independently; rejecting the left one does not stop the right
			// one from being reported.
			if (ShouldCreateEventData(left))
			{
				items.Add(new ObjectBufferItem(left, DomainEventType.Modified, GetProperties(left)));
			}
			INccEntity2 rigth = Association.Rigth;
			if (ShouldCreateEventData(rigth))
			{
				items.Add(new ObjectBufferItem(rigth, DomainEventType.Modified, GetProperties(rigth)));
			}
			return items;
		}
	}
}
