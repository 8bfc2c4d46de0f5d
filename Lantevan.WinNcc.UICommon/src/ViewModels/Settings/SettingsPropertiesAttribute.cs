namespace Lantevan.WinNcc.UICommon.ViewModels.Settings
{
    using System;
    using System.Text;

    using Lantevan.WinNcc.Contracts.Settings;
    using Lantevan.WinNcc.UICommon.Properties;

    /// <summary>
    /// Представляет класс атрибута свойств настроек
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class SettingsPropertiesAttribute : Attribute
    {
        /// <summary>
        /// Задает экземпляр класса добавления свойств в настройку
        /// </summary>
        /// <param name="groupNameResourceKey">Группа ключей в названии ресурса</param>
        /// <param name="displayNameResourceKey">Отображаемый ключ в названии ресурса</param>
        /// <param name="descriptionResourceKey">Ключ описания в названии ресурса</param>
        public SettingsPropertiesAttribute(string groupNameResourceKey, string displayNameResourceKey, string descriptionResourceKey)
        {
            // The constructor takes resource keys, not text; a key missing from Resources gives
            // null.
            this.GroupName = Resources.ResourceManager.GetString(groupNameResourceKey);
            this.DisplayName = Resources.ResourceManager.GetString(displayNameResourceKey);
            this.Description = Resources.ResourceManager.GetString(descriptionResourceKey);
        }

        /// <summary>
        /// Возвращает описание
        /// </summary>
        public string Description { get; private set; }
        
        /// <summary>
        /// Возвращает или задает индекс представления
        /// </summary>
        public int DisplayIndex { get; set; }

        /// <summary>
        /// Возвращает отображаемое имя
        /// </summary>
        public string DisplayName { get; private set; }

        /// <summary>
        /// Возвращает имя группы
        /// </summary>
        public string GroupName { get; private set; }

        /// <summary>
        /// Возвращает или задает тип настроек
        /// </summary>
        public SettingsType SettingsType { get; set; }

        /// <summary>
        /// Возвращает или задает имя шаблона
        /// </summary>
        public string TemplateName { get; set; }
    }
}
