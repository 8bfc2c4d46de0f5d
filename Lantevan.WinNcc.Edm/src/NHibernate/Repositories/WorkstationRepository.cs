namespace Lantevan.WinNcc.Edm.NHibernate.Repositories
{
    /// <inheritdoc/>
    /// <summary>
    /// Репозиторий работающий с Workstation
    /// </summary>
    public class WorkstationRepository : Repository<Workstation>
    {
        /// <inheritdoc/>
        public WorkstationRepository(UnitOfWork unitOfWork): base(unitOfWork)
        {
        }
    }
}
