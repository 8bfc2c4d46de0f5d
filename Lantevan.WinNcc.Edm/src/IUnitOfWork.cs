/*
 * Unit of work contract with a single Commit operation.
 */
namespace Lantevan.WinNcc.Edm
{
    public interface IUnitOfWork
    {
        void Commit();
    }
}
