/*
 * NHibernate criteria processor: it takes criteria and a unit of work and returns the criteria to
 * use.
 */
namespace Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors
{
    using global::NHibernate;

    public interface IQueryObjectProcessor2
    {
        ICriteria Process(ICriteria criteria, UnitOfWork unitOfWork);
    }
}
