namespace Lantevan.WinNcc.KcaNotification
{
    using System;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.Settings;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.KcaNotification.Attributes;
    using Lantevan.WinNcc.Workflow;

    /// <summary>
    /// Обработчик изменения признака КЦ-2 с ВЫКЛ на ВКЛ.
    /// </summary>
    [KcaInformationTypeToEventProcessor(InformationType.Kc2On)]
    public class Kc2OnEventProcessor : Kc2KcaEventProcessor
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="Kc2OnEventProcessor"/>.
        /// </summary>
        /// <param name="settingsManager">Менеджер настроек <see cref="ISettingsManager"/>.</param>
        /// <param name="resetDictionaryProcessor">Процесс, вызывающий сброс кэшей словарей. См. <see cref="ResetDictionaryProcessor"/></param>
        /// <exception cref="ArgumentNullException">Выбрасывается если менеджер настроек или процесс сброса словарей равны null.</exception>
        public Kc2OnEventProcessor(ISettingsManager settingsManager, ResetDictionaryProcessor resetDictionaryProcessor)
            : base(settingsManager, resetDictionaryProcessor)
        {
        }

        /// <summary>
        /// Обновляет KC2 настройки безопасности.
        /// </summary>
        /// <param name="settingsSection">Секция настроек безопасности.</param>
        /// <returns>Требуется ли обновлять настройки в БД.</returns>
        protected override bool UpdateKc2(SecuritySettingsSection settingsSection)
        {
            // Mirror of the off handler: an on notification for a flag that is already set changes
            // nothing, so it is logged and skipped.
            if (settingsSection.KC2)
            {
                WinNccLogger.WriteDebug("Признак KC2 уже включен.", "KcaInteraction");
                // No save is requested when the stored value already matches.
                return false;
            }
            
            // Reached only when the flag was off; returning true asks the caller to persist the
            // new value.
            settingsSection.KC2 = true;
            return true;
        }
    }
}
