/*
 * Maps an applied task number to the display text shown for it, taking the binding parameter into
 * account. The parameter text is compared with "coordinator" ignoring case, and three task kinds
 * return different text when it matches. Four other kinds read fixed localized resources, and
 * every remaining value falls back to AppliedTaskHelper.GetNameByCode.
 */
using System;
using System.Globalization;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.WinNcc.Properties;

namespace Lantevan.WinNcc.WinNcc.Converters
{
    public class AppliedTaskNumberToUiNameConverter: ValueConverter<AppliedTaskNumber, string>
    {
        protected override string Convert(AppliedTaskNumber value, Type targetType, object parameter, CultureInfo culture)
        {
            // For example, a parameter of "Coordinator" sets the flag, while any other text leaves
            // it false.
            var isCoordinator = parameter.ToString().Equals("coordinator", StringComparison.OrdinalIgnoreCase);

            switch (value)
            {
                case AppliedTaskNumber.BusinessMail:
                    return Resources.BusinessMail;
                case AppliedTaskNumber.Dispatcher:
                    return Resources.Dispatcher;
                case AppliedTaskNumber.IPLir:
                    return Resources.vpnClient;
                case AppliedTaskNumber.IPAddrServer:
                    return Resources.vpnCoorinator;
                case AppliedTaskNumber.Communication:
                    return isCoordinator ? Resources.CommunicationDescription :Resources.CommunicationDescription2;
                case AppliedTaskNumber.CryptoService:
                    return isCoordinator ? "_CryptoService" :"Cryp_toService" ;
                case AppliedTaskNumber.SafeDisk:
                    return isCoordinator ? "_SafeDisk" : "S_afeDisk";

                default:
                    return AppliedTaskHelper.GetNameByCode(value);
            }
        }
    }
}
