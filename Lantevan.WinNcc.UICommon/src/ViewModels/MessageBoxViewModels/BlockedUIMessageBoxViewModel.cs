/*
 * Sets up a message box telling the user the interface is blocked, picking its text by block type
 * and hiding the No and Cancel buttons.
 */
using Lantevan.WinNcc.UICommon.Enums;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels
{
    public class BlockedUIMessageBoxViewModel : MessageBoxViewModel
    {
        public BlockedUIMessageBoxViewModel(InterfaceBlockType blockType)
        {
            // Only the Ncc block type gets the network-editing message; any other value gets the
            // interaction-blocked message.
            Message = blockType == InterfaceBlockType.Ncc ? Resources.networkEditingIsTemporarilyForbiddenByOtherUser : Resources.ProgramInteractionIsTemporaryBlockedByKca;
            Caption = Resources.ApplicationTitle;
            // With No and Cancel hidden, the Yes button, relabelled as OK, is left as the reply.
            IsNoButtonVisible = false;
            IsCancelButtonVisible = false;
            YesButtonText = Resources.Ok;
        }
    }
}
