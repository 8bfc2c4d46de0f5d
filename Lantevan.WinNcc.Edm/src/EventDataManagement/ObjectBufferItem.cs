/*
 * Turns one buffered entity change into object event data built from the entity key id, the entity
 * type and the event type, with the buffered object properties attached.
 */
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm.Properties;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.Contracts;

namespace Lantevan.WinNcc.Edm.EventDataManagement
{
	class ObjectBufferItem : EventBufferItem
	{
		public ObjectBufferItem(INccEntity2 obj, DomainEventType eventType,
			IEnumerable<AdditionalEventProperties> additionalProperties = null)
			: base(obj, eventType, additionalProperties)
		{
		}
		public override BaseEventData ToEventData2()
		{
			// Without a key there is no id to report, so conversion fails with an
			// InvalidOperationException naming the entity key.
			if (EntityKeyObject == null)
			{
				throw new System.InvalidOperationException(string.Format(
					Resources.TransformationOfObjectCannotBeMade, typeof(BaseEventData), EntityObject.EntityKey));
			}

			var entityData = new ObjectEventData(EntityKeyObject.Id, EntityType, EventType);
			entityData.SetAdditionalProperties(ObjectProperties);
			return entityData;
		}
	}
}
