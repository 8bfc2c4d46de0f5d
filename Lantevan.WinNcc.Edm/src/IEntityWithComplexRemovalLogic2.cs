/*
 * Internal contract for entities that run their own deletion through a repository.
 */
namespace Lantevan.WinNcc.Edm
{
    internal interface IEntityWithComplexRemovalLogic2
    {
        void Delete(IEntityRepository repository);
    }
}
