/*
 * Counts templates that have a given name, excluding the one whose id is currentId so that a
 * record being edited does not count itself. The count is done either by LINQ or by a stored
 * procedure.
 */
using System.Linq;

namespace Lantevan.WinNcc.Edm
{
    public class TemplateRepository : Repository<TemplateContainer>
    {
        public TemplateRepository(UnitOfWork unitOfWork) : base(unitOfWork)
        {
        }

        public int GetAmountOfTemplatesByName(string name, int currentId)
        {
            return Query().Count(x => x.Name == name && x.Id != currentId);
        }

        public int GetAmountOfTemplatesByNameProc(string name, int currentId)
        {
            // The procedure takes its arguments by position: first the name, then the id.
            var s = this.UnitOfWork.CreateSqlQuery("exec [Ncc].[usp_GetAmountOfTemplatesByName] :Name, :Id")
                                    .SetParameter("Name", name)
                                    .SetParameter("Id", currentId);
            return s.UniqueResult<int>();
        }
    }
}
