/*
 * Moves each selected deletable link from DisabledInOwnNetwork to EnabledInOwnNetwork after the
 * user confirms with the propose-link button. This reverses what the disable command does to such
 * links.
 */
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Wizards;

namespace Lantevan.WinNcc.UICommon.Commands
{
    public class OfferForeignLinkCommand : ForeignLinkCommandBase
    {
        #region Constructors (1)

        #endregion Constructors 

        #region Methods (6)
        // Protected Methods (3) 

        protected override bool CanProcessItem(BaseLinkViewModel item)
        {
            // Only links previously disabled in the own network qualify, so enabled links are left
            // alone.
            return item.CanBeDeleted && (item.LinkStatus == LinkStatus.DisabledInOwnNetwork);
        }

        protected override bool GetConfirmBoxStrings(ref string dialogTitle, ref string mainMessage, ref string additionalMessage, ref string actionTitle)
        {
            actionTitle = Resources.proposeLink;
            return true;
        }

        protected override void ProcessItem(BaseLinkViewModel item)
        {
            item.SetLinkStatus(LinkStatus.EnabledInOwnNetwork);
        }

        #endregion Methods 
    }
}
