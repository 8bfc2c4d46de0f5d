/*
 * Named entity contract: the name can only be read, and changes go through SetName, which is given
 * a repository.
 */
namespace Lantevan.WinNcc.Edm.Entities.Interfaces
{
    public interface INamedEntity2 : INccEntity2
    {
        string Name { get; }

        void SetName(string name, IEntityRepository repository);
    }
}
