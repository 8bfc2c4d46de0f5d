/*
 * Settings page for the ObjectOperations section; its attribute lets the reflection scan in
 * SettingsManagerViewModel match it to that section and supply its group name, display name and
 * template.
 */
using Lantevan.WinNcc.Contracts.Settings;
using Lantevan.WinNcc.Core.Localization;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.UICommon.ViewModels.Settings
{
    [SettingsProperties("Settings", "WorkOnObjects", "SettingNetworkObjectsCreationModificationAndDeleting", DisplayIndex = 0, TemplateName = "DeleteObjectsSettingsSectionTemplate", SettingsType = SettingsType.ObjectOperations)]
    public class ObjectOperationsViewModel : SettingsViewModel
    {
        /// <summary>
        /// The reflection scan calls this constructor with the section's SettingsType.
        /// </summary>
        public ObjectOperationsViewModel(SettingsType settingsType) : base(settingsType)
        {
            HelpTopicIdentifier = "Setting_Options_Network_Objects.htm";
        }      
    }
}
