/*
 * Backs the confirmation dialog for deleting workstations. It uses the coordinator options
 * template with a relabelled Yes button, no No button and a visible Cancel, and DeleteSingleUsers
 * reads and writes the DeleteUserOnNetworkNode flag in the object options section.
 */
using Lantevan.WinNcc.Contracts.Settings;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class DeleteWorkstationParametersViewModel : SettingsMessageBoxViewModel
    {
        public DeleteWorkstationParametersViewModel()
        {
            ViewModelTemplate = "DeleteCoordinatorOptionsTemplate";
            YesButtonText = Resources.DeleteClients2;
            IsNoButtonVisible = false;
            IsCancelButtonVisible = true;
        }

        /// <summary>
        /// Get or set whether delete all workstation users with node
        /// </summary>
        public bool DeleteSingleUsers
        {
            get
            {
                var objectOptions = manager.ObjectOptionsSection;
                // Reads as false when the manager has no object options section.
                return objectOptions != null && objectOptions.DeleteUserOnNetworkNode;
            }
            set
            {
                var objectOptions = manager.ObjectOptionsSection;
                // Without a section the write is skipped, so the getter still returns false
                // afterwards.
                if (objectOptions == null)
                    return;

                objectOptions.DeleteUserOnNetworkNode = value;
                Notify("DeleteSingleUsers");
            }
        }
    }
}
