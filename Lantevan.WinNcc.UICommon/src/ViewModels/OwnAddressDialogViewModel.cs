/*
 * An edit dialog whose OK command closes with a true result only when the base validation and a
 * replaceable own-address check both pass; the check accepts everything by default.
 */
using System;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class OwnAddressDialogViewModel : ModelEditDialogViewModel
    {
        public OwnAddressDialogViewModel()
        {
            OkCommand.ExecuteDelegate = param =>
            {
                bool result = GetDialogResult();

                // On failure nothing is set; GetDialogResult has already shown any own-address
                // error.
                if (result)
                {
                    SetDialogResut(true);
                }
            };

            OwnAddressesInterceptValidator = () => true;
        }

        public Func<bool> OwnAddressesInterceptValidator { private get; set; }

        protected override bool GetDialogResult()
        {
            bool result = base.GetDialogResult();

            if (!result)
            {
                return false;
            }

            // Runs only after base validation passed; a null validator makes this call throw
            // NullReferenceException.
            if (!OwnAddressesInterceptValidator())
            {
                ShowErrorMessage(Resources.EnteredIpAddressIsAlreadyInList);
                return false;
            }

            return true;
        }
    }
}
