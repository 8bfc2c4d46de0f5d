/*
 * Sets up the wizard's first page with its title, description, icon, view template and help topic,
 * and stores the network number it is given.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.NetworkInteraction
{
    /// <summary>
    /// Представляет начальное представление мастера загрузки файла взаимодействия сетей.
    /// </summary>
    public class NetworkInteractionStartPageViewModel : WizardPageViewModel
    {
        #region Fields

        private int networkNumber;

        #endregion

        #region Constructors
     
        /// <summary>
        /// Unlike the later pages, this constructor sets no navigation flags and no next page, so
        /// the WizardPageViewModel defaults apply.
        /// </summary>
        public NetworkInteractionStartPageViewModel(int networkNumber)
        {
            this.HelpTopicIdentifier = "Establishing_Partner_Network_Connection.htm";
            this.networkNumber = networkNumber;
            this.PageTitle = Properties.Resources.processingNetworkInformation;
            this.Description = Properties.Resources.ThisMasterWillHelpProcessImportInformationReceivedFromOtherNetworkViPNet;
            this.PageIcon = Helpers.ResourceHelper.GetResource<System.Windows.Media.ImageSource>("imgLoadNetworkInteraction");
            this.ViewModelTemplate = "NetworkInteractionStartPageTemplate";
        }
        
        #endregion
    }
}
