/*
 * Collects the ids of the User entities among those passed in and hands them to
 * CreateUserRegistrationConflict for the UserWithNoNode type; conflictFactory is not used.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm.Factories;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Workflow.ConflictManagement
{
    [ConflictHandlerUsageAttribute(ConflictTypeNumber.UserWithNoNode)]
    public class UserRegistrationConflictHandler : ConflictHandlerBase
    {
        protected override void CheckConflicts(IEntityRepository repository, ConflictFactory conflictFactory, IEnumerable<INccEntity2> entities = null)
        {
            // If entities is null, the repository still receives an empty list.
            var usersConflicts = new List<int>();
            if(entities != null)
                usersConflicts.AddRange(entities.Where(entity => entity is User).Select(x => x.Id));

            repository.CreateUserRegistrationConflict(usersConflicts);
        }
    }
}
