/*
 * Approves foreign links. After the user confirms, each selected link that can be deleted and is
 * in the EnabledInTrustedNetwork state is switched to Enabled.
 */
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.UICommon.Commands
{
    public class ApproveForeignLinkCommand : ForeignLinkCommandBase
    {
        #region Constructors (1)

        #endregion Constructors

        #region Methods (3)

        // Protected Methods (3) 

        protected override bool CanProcessItem(BaseLinkViewModel item)
        {
            return item.CanBeDeleted && (item.LinkStatus == LinkStatus.EnabledInTrustedNetwork);
        }

        protected override bool GetConfirmBoxStrings(ref string dialogTitle, ref string mainMessage,
            ref string additionalMessage,
            ref string actionTitle)
        {
            actionTitle = Resources.confirmLinks;
            // Setting only the action title keeps the base caption and messages, and returning
            // true makes the base class show the confirmation box.
            return true;
        }

        protected override void ProcessItem(BaseLinkViewModel item)
        {
            item.SetLinkStatus(LinkStatus.Enabled);
        }

        #endregion Methods 
    }
}
