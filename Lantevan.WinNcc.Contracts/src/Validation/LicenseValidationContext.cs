using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Validation
{
    /// <summary>
    /// Контекст валидации, содержащий сведения о лицензии.
    /// </summary>
    public class LicenseValidationContext
    {
        /// <summary>
        /// Получает или задает сведения о лицензии.
        /// </summary>
        public LicenseDto LicenseInfo { get; set; }
    }
}
