/*
 * Loads and saves a file container for a context id through the given repository.
 */
namespace Lantevan.WinNcc.Edm.Loaders
{
    using Lantevan.WinNcc.Contracts;

    public interface ILoader
    {
        FileContainer LoadContext(int contextId, IEntityRepository repository);

        void SaveContext(int contextId, FileContainer file, IEntityRepository repository);
    }
}
