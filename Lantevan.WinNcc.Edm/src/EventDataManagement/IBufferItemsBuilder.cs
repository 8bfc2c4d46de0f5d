/*
 * Internal source of event buffer items, produced as a sequence.
 */
namespace Lantevan.WinNcc.Edm.EventDataManagement
{
    using System.Collections.Generic;

    internal interface IBufferItemsBuilder
    {
        IEnumerable<EventBufferItem> GetBufferItems();
    }
}
