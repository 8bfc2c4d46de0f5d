/*
 * Lists the three outcome kinds a DNS zone validation result can report.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels.DnsSegments.DnsZonesValidation
{
    public enum DnsZoneValidationResultType
    {
        Ok,
        ValidationError,
        ReplaceRequired
    }
}
