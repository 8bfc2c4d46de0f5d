/*
 * Backs a delete-users confirmation dialog. The constructor picks the options template, relabels
 * Yes, hides No and shows Cancel, and DeleteSingleNodes reads and writes the
 * DeleteNetworkNodeOnUser flag in the settings manager's object options section.
 */
using Lantevan.WinNcc.Contracts.Settings;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class DeleteUserOptionsViewModel: SettingsMessageBoxViewModel
    {
        public DeleteUserOptionsViewModel()
        {
            ViewModelTemplate = "DeleteUserOptionsTemplate";            
            YesButtonText = Resources.DeleteUsers;
            IsNoButtonVisible = false;
            IsCancelButtonVisible = true;
        }

        /// <summary>
        /// Get or set whether delete single user with his last working network node
        /// </summary>
        public bool DeleteSingleNodes
        {
            get
            {
                // A missing options section reads as false rather than throwing.
                var objectOptions = manager.ObjectOptionsSection;
                return objectOptions != null && objectOptions.DeleteNetworkNodeOnUser;
            }
            set
            {
                var objectOptions = manager.ObjectOptionsSection;
                // With no options section the new value is dropped without notice, so the getter
                // keeps returning false.
                if (objectOptions == null)
                    return;

                objectOptions.DeleteNetworkNodeOnUser = value;
                Notify("DeleteSingleUsers");
            }
        }
    }
}
