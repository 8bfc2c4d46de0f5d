/*
 * Internal contract for entities that update their key info state through a repository.
 */
namespace Lantevan.WinNcc.Edm
{
    using Lantevan.WinNcc.Edm.EventDataManagement;

    internal interface IEntityWithUpdateKeyInfoStateLogic2
    {
        void UpdateKeyInfoState(IEntityRepository entityRepository);
    }
}
