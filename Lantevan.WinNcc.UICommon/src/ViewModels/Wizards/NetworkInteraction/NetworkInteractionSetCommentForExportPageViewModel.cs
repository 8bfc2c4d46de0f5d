/*
 * Wizard page where the user can leave a message for the other network's administrator once export
 * information is prepared. Its texts, template and icon are fixed in the constructor.
 */
using System.Windows.Media;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.NetworkInteraction
{ 
    public class NetworkInteractionSetCommentForExportPageViewModel : WizardPageViewModel
    {
        public NetworkInteractionSetCommentForExportPageViewModel()
        {
            this.HelpTopicIdentifier = "Initiating_Partner_Network_Connection.htm";
            PageTitle = Resources.PreparationForSavingExportInformationCompleted;
            Description = Resources.YouCanLeaveMessageForAdministratorOfOtherNetworkViPNet;
            ViewModelTemplate = "NetworkInteractionSetCommentTemplate";
            PageIcon = ResourceHelper.GetResource<ImageSource>("imgCreateNetworkInteraction");
        }

        public NetworkInteractionWizardContextForExport Context 
        { 
            // Throws InvalidCastException if PageContext holds another type; null returns null.
            get { return (NetworkInteractionWizardContextForExport)PageContext; }
        }

        protected override void OnPageLoadedProtected()
        {
            // Raises a change for "Comment" each time the page is shown, so bindings on that name
            // read the current value.
            Notify("Comment");
        }
    }
}
