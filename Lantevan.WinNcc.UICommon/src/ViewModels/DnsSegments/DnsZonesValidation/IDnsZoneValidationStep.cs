/*
 * Contract for one DNS zone validation step that maps a context to a result.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels.DnsSegments.DnsZonesValidation
{
    public interface IDnsZoneValidationStep
    {
        DnsZoneValidationResult Validate(DnsZoneValidationContext context);
    }
}
