/*
 * Gives SystemUserDto objects the same toolbar and context-menu properties dialog as
 * EditObjectCommand, changing only the dialog's size.
 */
using System.Windows;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Models;

namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Unlike most context-menu entries in EditObjectCommand, this one sets AddSeparatorAfterSelf
    /// to false.
    /// </summary>
    [DefaultCommand(typeof(SystemUserDto), "SystemUserProperties",
        nameof(Properties.Resources.EditObjectProperties),
        nameof(Properties.Resources.EditObjectProperties), AutomationId = "SystemUserPropertiesToolBarButton",
        Icon = "imgDetails", DisplayIndex = 1,
        GenericCommandArguments = new[] {typeof (SystemUserDto)},
        ParameterType = CommandParameterType.CollectionSelectedItem)]
    [DefaultContextMenuCommand(typeof(SystemUserDto), "Properties",
        nameof(Properties.Resources.EditObjectProperties),
        nameof(Properties.Resources.EditObjectProperties), AutomationId = "SystemUserPropertiesContextMenuItem",
        Icon = "imgDetails", AddSeparatorAfterSelf = false, DisplayIndex = 1,
        GenericCommandArguments = new[] {typeof (SystemUserDto)},
        ParameterType = CommandParameterType.CollectionSelectedItem, EnabledInReadOnlyMode = true)]
    public class EditSystemUserCommand : EditObjectCommand<SystemUserDto>
    {
        // Fixes the size at 550 by 350 and uses the same values as minimums. It does not set
        // CanResize, so that flag keeps the page's default rather than the true that the base
        // method sets.
        protected override void SetPageSize(EditObjectDialogPageViewModel page)
        {
            page.Size = new Size(550, 350);
            page.MinWidth = 550;
            page.MinHeight = 350;
        }
    }
}
