/*
 * Turns a ViewModel into the DialogPageViewModel form that the dialog display methods accept.
 */
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

namespace Lantevan.WinNcc.UICommon.Dialogs
{
    public interface IDialogPageFactory
    {
        DialogPageViewModel FromViewModel(ViewModel viewModel);
    }
}
