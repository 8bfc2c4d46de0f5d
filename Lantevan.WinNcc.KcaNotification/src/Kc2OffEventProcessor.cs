namespace Lantevan.WinNcc.KcaNotification
{
    using System;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.Settings;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.KcaNotification;
    using Lantevan.WinNcc.KcaNotification.Attributes;
    using Lantevan.WinNcc.Workflow;

    /// <summary>
    /// Обработчик изменения признака КЦ-2 с ВКЛ на ВЫКЛ.
    /// </summary>
    [KcaInformationTypeToEventProcessor(InformationType.Kc2Off)]
    public class Kc2OffEventProcessor : Kc2KcaEventProcessor
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="Kc2OffEventProcessor"/>.
        /// </summary>
        /// <param name="settingsManager">Менеджер настроек <see cref="ISettingsManager"/>.</param>
        /// <param name="resetDictionaryProcessor">Процесс, вызывающий сброс кэшей словарей. См. <see cref="ResetDictionaryProcessor"/></param>
        /// <exception cref="ArgumentNullException">Выбрасывается если менеджер настроек или процесс сброса словарей равны null.</exception>
        public Kc2OffEventProcessor(ISettingsManager settingsManager, ResetDictionaryProcessor resetDictionaryProcessor)
            : base(settingsManager, resetDictionaryProcessor)
        {
        }

        /// <summary>
        /// Обновляет KC2 настройки безопасности.
        /// </summary>
        /// <param name="settingsSection"> Секция настроек безопасности.</param>
        /// <returns>Требуется ли обновлять настройки в БД.</returns>
        protected override bool UpdateKc2(SecuritySettingsSection settingsSection)
        {
            // A repeated off notification finds the flag already cleared; treat it as a no-op so a
            // duplicate does not cause a needless save.
            if (!settingsSection.KC2)
            {
                WinNccLogger.WriteDebug("Признак KC2 уже выключен.", "KcaInteraction");
                // False tells the caller the stored security settings are unchanged and need not
                // be written.
                return false;
            }

            // Only reached when the flag was on, so the change is real and must be persisted.
            settingsSection.KC2 = false;
            return true;
        }
    }
}
