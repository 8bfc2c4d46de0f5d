using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Validation
{
    /// <summary>
    /// Контекст валидации объектов регистрации прикладных задач.
    /// </summary>
    public class AppliedTaskRegistrationValidationContext : NetworkStatisticsValidationContext
    {
        /// <summary>
        /// Получает или задает статистику регистраций свойств прикладных задач.
        /// </summary>
        public AppliedTaskRegistrationStatisticsDto Statistics { get; set; }
    }
}
