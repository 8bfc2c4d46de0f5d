/*
 * Repository for Collective entities, adding nothing to the generic base over the unit of work.
 */
namespace Lantevan.WinNcc.Edm.NHibernate.Repositories
{
    public class CollectiveRepository : Repository<Collective>
    {
        public CollectiveRepository(UnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }
    }
}
