/*
 * Decides whether the settings hyperlink beside an applied task element is shown. It returns
 * Visible when the element's task code is one of the listed codes and Collapsed otherwise.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Settings;

namespace Lantevan.WinNcc.WinNcc.Converters
{
    public class AppliedTaskVisibilityOfHyperLinkForSettingsConverter : ValueConverter<AppliedTaskElement, Visibility>
    {
        /// <summary>
        /// Lookup list for the check in Convert, so adding a code here makes that task's link
        /// appear.
        /// </summary>
        private readonly AppliedTaskNumber[] codes = new[]
        {
            AppliedTaskNumber.CryptoService, 
            AppliedTaskNumber.IPLir, 
            AppliedTaskNumber.Communication, 
            AppliedTaskNumber.IPAddrServer, 
        };
        protected override Visibility Convert(AppliedTaskElement value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!codes.Contains(value.TaskCode))
            {
                return Visibility.Collapsed;
            }

            return Visibility.Visible;
        }
    }
}
