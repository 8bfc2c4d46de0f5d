/*
 * Internal contract for entities that update their key info state with a reason. The reason is the
 * given property state entries.
 */
namespace Lantevan.WinNcc.Edm
{
    using System.Collections.Generic;

    using Lantevan.WinNcc.Edm.EventDataManagement;

    internal interface IEntityWithUpdateKeyInfoStateReasonLogic
    {
        void UpdateKeyInfoStateWithReason(IEntityRepository entityRepository, IEnumerable<EntityStateEntry.PropertyState> updateReasonProperties);
    }
}
