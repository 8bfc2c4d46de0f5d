/*
 * Dialog for adding or editing a DNS zone. After the ordinary property validation, it checks the
 * zone against the segment's other zones through the supplied validation context. A replace result
 * still lets the dialog close, leaving the zones to replace in ZonesToReplace for the caller.
 */
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.ViewModels.DnsSegments.DnsZonesValidation;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class DnsZoneDialogViewModel : ModelEditDialogViewModel
    {
        private readonly DnsZoneValidationContext dnsZoneValidationContext;

        public DnsZoneDialogViewModel(DnsZoneValidationContext dnsZoneValidationContext)
            : base()
        {
            this.dnsZoneValidationContext = dnsZoneValidationContext;
            ZonesToReplace = new List<DnsZoneDto>();
            // Replaces the base OK handler, so a failed check leaves the dialog open instead of
            // passing false to SetDialogResut.
            OkCommand.ExecuteDelegate = param =>
            {
                var result = GetDialogResult();

                if (result)
                {
                    SetDialogResut(true);
                }
            };
        }

        public List<DnsZoneDto> ZonesToReplace { get; set; }

        protected override bool GetDialogResult()
        {
            var baseResult = base.GetDialogResult();
            
            if (!baseResult)
            {
                return false;
            }

            var dnsZoneValidationResult = DnsZoneValidator.Validate(dnsZoneValidationContext);

            if (dnsZoneValidationResult.Type == DnsZoneValidationResultType.Ok)
            {
                return true;
            }

            ShowErrorMessage(dnsZoneValidationResult.ErrorMessage);

            // The message has already been shown as a notice, and the dialog closes with the
            // replaced zones recorded; any other non-Ok result returns false and keeps it open.
            if (dnsZoneValidationResult.Type == DnsZoneValidationResultType.ReplaceRequired)
            {
                ZonesToReplace = dnsZoneValidationResult.ZonesToReplace;
                return true;
            }

            return false;
        }
    }
}
