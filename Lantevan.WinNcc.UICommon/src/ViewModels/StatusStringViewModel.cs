/*
 * Holds one status message, shown with the "DefaultStatusStringTemplate" template, and notifies
 * bindings each time it is set.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class StatusStringViewModel : ViewModel
    {
        private string statusMessage;

        public StatusStringViewModel()
        {
            ViewModelTemplate = "DefaultStatusStringTemplate";
        }

        public string StatusMessage
        {
            get { return statusMessage; }
            set
            {
                statusMessage = value;
                Notify("StatusMessage");
            }
        }
    }
}
