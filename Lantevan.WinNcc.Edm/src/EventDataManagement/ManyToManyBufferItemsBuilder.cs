/*
 * Turns an association into event buffer items. It builds exactly one AssociationBufferItem from
 * the association's Left entity, its event type, its association type and the Left entity's
 * properties.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.Contracts;

namespace Lantevan.WinNcc.Edm.EventDataManagement
{
    /// <summary>
    /// Элемент буфера для ассоциаций.
    /// </summary>
    class ManyToManyBufferItemsBuilder : AssociationBufferItemsBuilder
    {
        public ManyToManyBufferItemsBuilder(AssociationInfo association)
            : base(association)
        {
        }

        /// <summary>
        /// Возвращает элементы буфера для ассоциаций.
        /// </summary>
        /// <returns>Коллекция <see cref="EventBufferItem"/>.</returns>
        public override IEnumerable<EventBufferItem> GetBufferItems()
        {
            // The property list is materialized through ToList by GetProperties here, at the
            // moment the buffer items are requested.
            Collection<EventBufferItem> items = new Collection<EventBufferItem>
                {
                    new AssociationBufferItem(
                        Association.Left,
                        Association.EventType,
                        Association.AssociationType,
                        GetProperties(Association.Left))
                };

            return items;
        }
    }
}
