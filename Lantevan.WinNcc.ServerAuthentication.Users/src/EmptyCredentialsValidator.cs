using System.IdentityModel.Selectors;

namespace Lantevan.WinNcc.ServerAuthentication
{
    /// <summary>
    /// Валидатор необходимый для валидации пустых сертификатов и паролей. Применяется при отключенной авторизации.
    /// </summary>
    public class EmptyCredentialsValidator : UserNamePasswordValidator
    {
        /// <summary>
        /// An empty body means every user name and password pass, including null or empty ones, so
        /// this validator must only be registered when authentication is switched off.
        /// </summary>
        public override void Validate(string userName, string password)
        {
        }
    }
}
