/*
 * Produces at most one object item for an entity, carrying the entity's own state-entry event
 * type, or an empty sequence when ShouldCreateEventData rejects the entity.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Edm.EventDataManagement
{
	class ObjectBufferItemBuilder : BaseBufferItemsBuilder
	{
		private readonly INccEntity2 nccEntity;

		public ObjectBufferItemBuilder(INccEntity2 nccEntity)
			: base()
		{	
			this.nccEntity = nccEntity;
		}

		public override IEnumerable<EventBufferItem> GetBufferItems()
		{
			if (ShouldCreateEventData(nccEntity))
			{
				return new[] { new ObjectBufferItem(nccEntity, nccEntity.EntityStateEntry.EventType, GetProperties(nccEntity)) };
			}
			return Enumerable.Empty<EventBufferItem>();
		}
	}
}
