/*
 * Confirmation dialog for removing trusted networks. Yes is enabled only after
 * RemoveTrustedNetworks is set to true, Cancel is hidden, and No carries the cancel text.
 */
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels
{
    public class RemoveTrustedNetworksMessageBoxViewModel : MessageBoxViewModel
    {
        private bool removeTrustedNetworks;

        public RemoveTrustedNetworksMessageBoxViewModel()
        {
            CancelButtonText = Resources.cancel;
            YesButtonText = Resources.DeleteTrustedNetwork2;
            NoButtonText = Resources.cancel;
            ShowAdditionalInfo = true;
            IsCancelButtonVisible = false;

            // The delegate reads the property each time the command is queried, so its state
            // follows the latest value of RemoveTrustedNetworks.
            this.YesCommand.CanExecuteDelegate = o => RemoveTrustedNetworks;

            ViewModelTemplate = "RemoveTrustedNetworksTemplate";
            Message = Resources.InteractionWithSelectedNetworksWillBeStopped;
            Caption = Resources.ApplicationTitle;
            ShowAdditionalInfoInExpander = false;
        }

        public bool RemoveTrustedNetworks
        {
            get { return removeTrustedNetworks; }

            set
            {
                removeTrustedNetworks = value;
                Notify("RemoveTrustedNetworks");
            }
        }

        public string WarningText
        {
            // Fixed resource text with no setter.
            get { return Resources.StopInteraction; }
        }
    }
}
