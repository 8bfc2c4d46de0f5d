/*
 * Backs a dialog about removing user registrations. DeleteLinksMessage is a plain text property
 * that raises change notification, and DeleteUserDivisionLink reads and writes the matching flag
 * in the settings manager's object options section.
 */
using Lantevan.WinNcc.Contracts.Settings;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class DeleteUserRegistrationOptionsViewModel: SettingsMessageBoxViewModel
    {
        private string deleteLinksMessage;

        public DeleteUserRegistrationOptionsViewModel()
        {
            // Only the template is chosen here, so button texts and button visibility stay as the
            // base class sets them.
            ViewModelTemplate = "DeleteUserRegistrationOptionsTemplate";
        }

        public string DeleteLinksMessage
        {
            get
            { 
                return deleteLinksMessage;
            }
            set
            {
                deleteLinksMessage = value;
                Notify("DeleteLinksMessage");
            }
        } 

        public bool DeleteUserDivisionLink
        {
            get
            {
                // Reads as false when the options section is absent.
                var objectOptions = manager.ObjectOptionsSection;
                return objectOptions != null && objectOptions.DeleteUserDivisionLink;
            }
            set
            {
                var objectOptions = manager.ObjectOptionsSection;
                // A write is ignored when there is no options section, so the flag keeps reading
                // false.
                if (objectOptions == null)
                    return;

                objectOptions.DeleteUserDivisionLink = value;
                Notify("DeleteSingleUsers");
            }
        }
    }
}
