/*
 * Custom repository contract: it gets an entity by integer id as a given type and saves entity key
 * objects.
 */
namespace Lantevan.WinNcc.Edm.NHibernate.Repositories
{
    public interface ICustomEntityRepository2<out TResult> where TResult : EntityKeyObject
    {
        T GetById<T>(int id);

        void Save(EntityKeyObject entity);
    }
}
