using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Validation
{
    /// <summary>
    /// Контекст валидации, содержащий сведения о лицензии и статистику сети.
    /// </summary>
    public class NetworkStatisticsValidationContext : LicenseValidationContext
    {
        /// <summary>
        /// Получает или задает статистику сети.
        /// </summary>
        public NetworkStatisticsDto NetworkStatistics { get; set; }
    }
}
