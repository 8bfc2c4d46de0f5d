/*
 * Defines the edit view for a system user as a tabbed view with a single child tab. That tab is a
 * SystemUserViewModel on the same context, placed in the properties group, opened in edit mode and
 * preselected. The settings key is fixed, and navigation is hidden.
 */
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Enums;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    ///     Класс детальной модели пользователя.
    /// </summary>
    [ObjectOperationModel("SystemUserProperties2",
        ImageName = "imgSystemUser",
        ObjectType = typeof (SystemUserDto),
        OperationType = OperationType.Edit)]
    public class SystemUserDetailsViewModel : TabbedViewModel
    {
        public SystemUserDetailsViewModel(IModelContext<BaseDto> context) : base(context)
        {
            // The child receives the same context instance as this view, so both work on the user
            // the details view was opened for.
            AddChildView(new SystemUserViewModel(context)
            {
                Name = Resources.MainProperties,
                Description = Resources.AccountMainProperties,
                GroupName = Resources.Properties,
                IsInEditMode = true,
                IsSelected = true
            });
        }

        public override string SettingsFileKey
        {
            get { return "SystemUserDetails"; }
        }

        public override bool ShowNavigation
        {
            get { return false; }
        }
    }
}
