using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Settings;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.ModelContracts;
using Unity;

namespace Lantevan.WinNcc.UICommon.Settings
{
    /// <summary>
    /// Менеджер настроек клиента: глобальные секции загружаются с сервера, локальные (UseOwnStorage) — из файлов.
    /// Хранит текущие и исходные (загруженные) значения секций.
    /// </summary>
    public class SettingsManager : ISettingsManager
    {
        /// <summary>
        /// Типы секций, для которых в контрактах есть класс секции.
        /// </summary>
        private static readonly SettingsType[] SectionTypes = typeof(SettingsSection).Assembly.GetTypes()
            .SelectMany(t => t.GetCustomAttributes(typeof(SettingsTypeAttribute), false).OfType<SettingsTypeAttribute>())
            .Select(a => a.SettingsType)
            .ToArray();

        private readonly Dictionary<SettingsType, SettingsSection> sections = new Dictionary<SettingsType, SettingsSection>();

        private readonly Dictionary<SettingsType, SettingsSection> initialSections = new Dictionary<SettingsType, SettingsSection>();

        /// <summary>
        /// Загруженные секции настроек.
        /// </summary>
        public IEnumerable<SettingsSection> Settings
        {
            get { return sections.Values; }
        }

        /// <summary>
        /// Локальные настройки.
        /// </summary>
        public LocalSettingsSection LocalSettingsSection
        {
            get { return (LocalSettingsSection)GetSection(SettingsType.Local); }
        }

        /// <summary>
        /// Настройки операций с объектами.
        /// </summary>
        public ObjectOptionsSection ObjectOptionsSection
        {
            get { return (ObjectOptionsSection)GetSection(SettingsType.ObjectOperations); }
        }

        /// <summary>
        /// Загружает все секции настроек.
        /// </summary>
        public void LoadSettings()
        {
            foreach (var settingsType in SectionTypes)
            {
                LoadSettings(settingsType);
            }
        }

        /// <summary>
        /// Загружает секцию настроек заданного типа.
        /// </summary>
        public SettingsSection LoadSettings(SettingsType settingsType)
        {
            sections[settingsType] = ReadSection(settingsType);
            initialSections[settingsType] = ReadSection(settingsType);
            return sections[settingsType];
        }

        /// <summary>
        /// Возвращает текущую секцию настроек.
        /// </summary>
        public SettingsSection GetSection(SettingsType settingsType)
        {
            SettingsSection section;
            return sections.TryGetValue(settingsType, out section) ? section : null;
        }

        /// <summary>
        /// Возвращает секцию настроек в том виде, в каком она была загружена.
        /// </summary>
        public SettingsSection GetInitialSection(SettingsType settingsType)
        {
            SettingsSection section;
            return initialSections.TryGetValue(settingsType, out section) ? section : null;
        }

        /// <summary>
        /// Сохраняет секцию настроек заданного типа.
        /// </summary>
        public void SaveSettings(SettingsType settingsType)
        {
            var section = GetSection(settingsType);
            if (section != null)
            {
                SaveSettings(section);
            }
        }

        /// <summary>
        /// Сохраняет секцию настроек: локальную — в файл, глобальную — на сервер.
        /// </summary>
        public void SaveSettings(SettingsSection section)
        {
            if (section.UseOwnStorage)
            {
                section.Save();
            }
            else
            {
                ModelsFactory.Container.Resolve<IClientService>().SaveSettings(section);
            }
        }

        private static SettingsSection ReadSection(SettingsType settingsType)
        {
            if (settingsType == SettingsType.Local)
            {
                var local = new LocalSettingsSection();
                local.Load();
                return local;
            }

            return ModelsFactory.Container.Resolve<IClientService>().LoadSettings(settingsType);
        }
    }
}
