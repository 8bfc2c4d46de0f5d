/*
 * Extends the message box view model with a warning text, selecting the warning template and
 * turning on the additional-info area by default.
 */
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels
{
    public class MessageBoxWithWarningViewModel : MessageBoxViewModel
    {
        public MessageBoxWithWarningViewModel()
        {
            ViewModelTemplate = "MessageBoxWithWarningTemplate";
            ShowAdditionalInfo = true;
        }

        public string WarningMessage { get; set; }
    }
}
