/*
 * Validates the IPAddress text for a DTO editor through the ValidateProperty override. It returns
 * a localized message for the first check that fails, or null when the value passes or when
 * another property is asked about.
 */
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.Properties;
namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class IPAddressViewModel : DtoObjectViewModel
    {
        public IPAddressViewModel(IModelContext<BaseDto> model)
            : base(model)
        { }

        public  string IPAddress { get; set; }

        public string OriginalIPAddress { get; set; }

        public IList<string> IPAddressesToCheck { get; set; }

        protected override string ValidateProperty(string columnName)
        {
            if (columnName == "IPAddress")
            {
                const string FourOctetsIPAddressPattern = @"^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$";

                if (string.IsNullOrEmpty(IPAddress))
                    return Resources.IPAddressCantBeEmpty;

                if (!Regex.IsMatch(IPAddress, FourOctetsIPAddressPattern))
                    return Resources.IPAddressIsIncorrect;

                var  correctIPAddress = IPAddress.Split('.').Length == 4;

                if (!correctIPAddress)
                    return Resources.EnteredValueIsNotAValidIPAddress;

                System.Net.IPAddress needle;

                // Parsing is the final check, and the parsed address itself is not kept.
                if (!System.Net.IPAddress.TryParse(IPAddress, out needle))
                    return Resources.EnteredValueIsNotIPAddress;
            }

            return null;
        }
    }
}
