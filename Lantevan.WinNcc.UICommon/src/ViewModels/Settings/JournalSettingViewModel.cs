/*
 * Exposes the journal part of the settings as editable day counts for the audit and envelope
 * journals. Reads and writes go through the JournalOptionsSection that the base class returns for
 * this settings type. GetValidationErrors runs ValidateProperty for both counts. ValidateProperty
 * checks each count with JournalOptionsSection's static validators and then falls back to the base
 * check.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels.Settings
{
    using System.Collections.Generic;
    using System.Linq;

    using Lantevan.WinNcc.Contracts.Settings;

    /// <summary>
    /// Представляет модель представления настроек журналов
    /// </summary>
    [SettingsProperties("Settings", "Journals", "JournalParams", DisplayIndex = 3, TemplateName = "JournalSettingsSectionTemplate", SettingsType = SettingsType.Journal)]
    public class JournalSettingViewModel : SettingsViewModel
    {
        /// <summary>
        /// Задает экземпляр класса представления модели настроек журналов
        /// </summary>
        /// <param name="settingsType">Тип настройки</param>
        public JournalSettingViewModel(SettingsType settingsType)
            : base(settingsType)
        {
            this.HelpTopicIdentifier = "Setting_Event_Log.htm";
        }

        /// <summary>
        /// Возвращает настройки для журнала
        /// </summary>
        public JournalOptionsSection JournalSettings
        {
            get
            {
                // The as-cast yields null when the section for this settings type is of another
                // kind, and ValidateProperty checks for that null.
                return this.Settings as JournalOptionsSection;
            }
        }

        /// <summary>
        /// Возвращает или задает количество дней хранения журнала "Аудит"
        /// </summary>
        public int CountDaysStorageForAudit
        {
            get
            {
                // Each access goes through JournalSettings, which asks the settings manager for
                // the section again, so the getter and setter work on whatever section the manager
                // currently holds.
                return this.JournalSettings.CountDaysStorageForAudit;
            }

            set
            {
                this.JournalSettings.CountDaysStorageForAudit = value;
            }
        }

        /// <summary>
        /// Возвращает или задает количество дней хранения журнала "Конверты"
        /// </summary>
        public int CountDaysStorageForEnvelopes
        {
            get
            {
                return this.JournalSettings.CountDaysStorageForEnvelopes;
            }

            set
            {
                this.JournalSettings.CountDaysStorageForEnvelopes = value;
            }
        }

        /// <summary>
        /// Получает список ошибок проверки настроек
        /// </summary>
        public override IEnumerable<string> GetValidationErrors()
        {
            var result = new List<string>();
            result.Add(this.ValidateProperty("CountDaysStorageForAudit"));
            result.Add(this.ValidateProperty("CountDaysStorageForEnvelopes"));
            // ValidateProperty returns null for a property that passes, so the nulls are dropped;
            // if only the audit count is invalid, one message remains.
            result = result.Where(x => x != null).ToList();

            if (result.Any())
            {
                // HasError is set only when errors exist; when the list is empty this method
                // leaves HasError unchanged.
                this.HasError = true;
            }

            return result;
        }

        /// <summary>
        /// Проверяет значение свойства с заданным именем
        /// </summary>
        protected override string ValidateProperty(string columnName)
        {
            if (columnName == "CountDaysStorageForAudit")
            {
                // When JournalSettings is null the check is skipped and the name falls through to
                // the base validation instead of failing here.
                if (this.JournalSettings != null && !JournalOptionsSection.ValidateCountDaysStorageForAudit(this.JournalSettings.CountDaysStorageForAudit))
                {
                    return "CountDaysStorageForAudit is not valid.";
                }
            }

            if (columnName == "CountDaysStorageForEnvelopes")
            {
                if (this.JournalSettings != null && !JournalOptionsSection.ValidateCountDaysStorageForEnvelopes(this.JournalSettings.CountDaysStorageForEnvelopes))
                {
                    return "CountDaysStorageForEnvelopes is not valid.";
                }
            }

            // Reached for other property names and for counts that pass their own check, so the
            // base rules still apply to both journal properties.
            return base.ValidateProperty(columnName);
        }
    }
}
