/*
 * Forbids links in the own network. After the user confirms with the forbid-link button, any
 * selected deletable link in one of the three enabled states is switched to DisabledInOwnNetwork.
 * The offer command moves links from that state to EnabledInOwnNetwork, so the two commands toggle
 * a link between these states.
 */
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.UICommon.Commands
{
    public class DisableForeignLinkCommand : ForeignLinkCommandBase
    {
        #region Constructors (1)

        #endregion Constructors

        #region Fields (1)

        /// <summary>
        /// Lists the statuses from which a link may be disabled. A link already in
        /// DisabledInOwnNetwork is not in the set, so it is skipped and is not sent to the service
        /// again.
        /// </summary>
        private static readonly HashSet<LinkStatus> CanProcessStatusSet = new HashSet<LinkStatus>
                                                                          {
                                                                              LinkStatus.Enabled,
                                                                              LinkStatus.EnabledInTrustedNetwork,
                                                                              LinkStatus.EnabledInOwnNetwork
                                                                          };

        #endregion Fields 

        #region Methods (3)

        // Protected Methods (3) 

        protected override bool CanProcessItem(BaseLinkViewModel item)
        {
            return item.CanBeDeleted && CanProcessStatusSet.Contains(item.LinkStatus);
        }

        protected override bool GetConfirmBoxStrings(ref string dialogTitle, ref string mainMessage,
            ref string additionalMessage, ref string actionTitle)
        {
            actionTitle = Resources.forbidLink;
            return true;
        }

        protected override void ProcessItem(BaseLinkViewModel item)
        {
            item.SetLinkStatus(LinkStatus.DisabledInOwnNetwork);
        }

        #endregion Methods 
    }
}
