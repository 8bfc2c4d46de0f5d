/*
 * Dialog page for entering an IP address: OK is enabled only while the page has no validation
 * errors, and it closes the window with a positive result unless the address duplicates another
 * one, in which case a warning is shown instead.
 */
using System.Linq;
using System.Windows;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
  public class OuterIPAddressDialogModel : DialogPageViewModel
  {
    public OuterIPAddressDialogModel()
    {
      Size = new Size(250, 150);

      OkCommand.ExecuteDelegate = o =>
      {
        // A duplicate leaves the dialog open so the user can edit the address.
        if (!HasDuplicates())
        {
          (o as Window).DialogResult = true;
        }
        else
        {
          ShowMessageAboutDuplicateIpAddresses();
        }
      };

      OkCommand.CanExecuteDelegate = o => !ContextView.GetValidationErrors().Any();
    }

    private bool HasDuplicates()
    {
      var contextView = ContextView as IPAddressViewModel;
      // Keeping the original address is not a duplicate, even if it appears in the list.
      return contextView.IPAddressesToCheck.Contains(contextView.IPAddress) &&
             contextView.IPAddress != contextView.OriginalIPAddress;
    }

    private void ShowMessageAboutDuplicateIpAddresses()
    {
      var message = new MessageBoxViewModel
      {
        Caption = string.Empty,
        Message = Resources.EnteredIpAddressIsAlreadyInList,
        YesButtonText = Resources.Ok,
        IsCancelButtonVisible = false,
        IsNoButtonVisible = false,
        IsYesButtonVisible = true
      };

      CustomMessageBox.Show(message, 400);
    }
  }
}
