/*
 * Creates a system user only when no existing user in the repository has the same login, and
 * returns it with the optional description set.
 */
using Lantevan.WinNcc.Exceptions;

using Resources = Lantevan.WinNcc.Edm.Properties.Resources;

namespace Lantevan.WinNcc.Edm.Factories
{
    /// <summary>
    /// The factory class of <see cref="SystemUser"/>;
    /// </summary>
    public class SystemUserFactory : BaseFactory
    {
        public SystemUserFactory(IEntityRepository repository, ILicenseContainer licenseContainer)
            : base(repository, licenseContainer) { }

        public SystemUser Create(string login, byte[] password, string description = null)
        {
            var temp = Repository.GetSystemUserByLogin(login);
            // Any match for the login makes creation fail with BusinessRuleException before a user
            // is built.
            if (temp != null)
            {
                throw new BusinessRuleException(Resources.CannotCreateSystemUserWithNameBecauseSystemUserWithNameAlreadyExists);
            }
            // The user is only constructed here; this method does not save it to the repository.
            return new SystemUser(login, password)
            {
                Description = description
            };
        }
    }
}
