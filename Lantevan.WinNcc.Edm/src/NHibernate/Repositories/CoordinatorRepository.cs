/*
 * Repository for Coordinator entities, relying entirely on the generic base and its unit of work.
 */
namespace Lantevan.WinNcc.Edm.NHibernate.Repositories
{
    public class CoordinatorRepository : Repository<Coordinator>
    {
        public CoordinatorRepository(UnitOfWork unitOfWork) : base(unitOfWork)
        {
        }
    }
}
