/*
 * Internal contract that enumerates additional event properties for a given entity, possibly
 * several per entity.
 */
namespace Lantevan.WinNcc.Edm.EventDataManagement
{
    using System.Collections.Generic;

    using Common = Lantevan.WinNcc.EventHandling.Common.Contracts;

    internal interface IPropertiesGetter
    {
        IEnumerable<Common.AdditionalEventProperties> EnumerateProperties(INccEntity2 entity);
    }
}
