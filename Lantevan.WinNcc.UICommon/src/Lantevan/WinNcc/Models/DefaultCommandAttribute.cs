/*
 * Declares a command on a class for a given model type, with the name and dialog title resolved
 * from the UI resources at construction.
 */
namespace Lantevan.WinNcc.Models
{
    using System;

    using Lantevan.WinNcc.UICommon.Commands;
    using Lantevan.WinNcc.UICommon.Properties;

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class DefaultCommandAttribute : Attribute
    {
        /// <summary>
        /// An empty key means no lookup, so Name or DialogTitle stays null; a key missing from the
        /// resources also gives null.
        /// </summary>
        public DefaultCommandAttribute(Type modelType, string nameResourceKey, string automationId = "", string dialogTitleResourceKey = "")
        {
            AutomationId = automationId;
            ModelType = modelType;
            // Defaults: a generic application icon, the selected collection item as the parameter,
            // and a place on the toolbar.
            Icon = "imgApplication_title";
            ParameterType = CommandParameterType.CollectionSelectedItem;
            IsToolBarCommand = true;

            // Only non-empty keys are looked up, so an empty name key leaves Name null.
            if (nameResourceKey != string.Empty)
            {
                Name = Resources.ResourceManager.GetString(nameResourceKey);
            }

            if (dialogTitleResourceKey != string.Empty)
            {
                DialogTitle = Resources.ResourceManager.GetString(dialogTitleResourceKey);
            }
        }

        public bool AddSeparatorAfterSelf { get; set; }
        public string AutomationId { get; set; }
        public string DialogIcon { get; set; }
        public string DialogTitle { get; private set; }
        public int DisplayIndex { get; set; }
        public bool EnabledInReadOnlyMode { get; set; }
        public Type[] GenericCommandArguments { get; set; }
        public string Icon { get; set; }
        public bool IsToolBarCommand { get; set; }
        public Type ModelType { get; set; }
        public string Name { get; private set; }
        public CommandParameterType ParameterType { get; set; }
        public bool ShowOnlyText { get; set; }
        public bool ShowIconAndText { get; set; }
    }
}
