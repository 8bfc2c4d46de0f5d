/*
 * Lets a view read and set whether a dialog's OK command can run.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public interface IDialogContextView
    {
        bool CanExecuteOkCommand
        {
            get;
            set;
        }
    }
}
