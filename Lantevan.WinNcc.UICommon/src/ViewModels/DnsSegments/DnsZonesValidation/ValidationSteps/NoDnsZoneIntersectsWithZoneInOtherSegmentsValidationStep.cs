/*
 * Rejects a zone name that the client service reports as intersecting a zone of a segment other
 * than the one given by DnsSegmentId. It then returns a validation error with a localized message;
 * otherwise it returns a fresh Ok result with nothing to replace.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels.DnsSegments.DnsZonesValidation.ValidationSteps
{
    using Properties;

    public class NoDnsZoneIntersectsWithZoneInOtherSegmentsValidationStep : IDnsZoneValidationStep
    {
        public DnsZoneValidationResult Validate(DnsZoneValidationContext context)
        {
            bool result = context.ClientService.IsDnsZoneIntersectsWithZoneInOtherSegments(
                context.DnsSegmentId, context.AddOrEditDnsZone.Name);

            if (result)
            {
                return new DnsZoneValidationResult()
                                                    {
                                                        Type = DnsZoneValidationResultType.ValidationError,
                                                        ErrorMessage = Resources.DnsZoneIntersectsWithZoneInOtherSegment
                                                    };
            }
            
            return DnsZoneValidationResult.Ok;
        }
    }
}
