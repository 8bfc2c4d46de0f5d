/*
 * Rejects a new or edited DNS zone whose name exactly matches one of the segment's other zones;
 * returns Ok when there is no match.
 */
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.DnsSegments.DnsZonesValidation.ValidationSteps
{
    public class NoSameDnsZoneValidationStep : IDnsZoneValidationStep
    {
        public DnsZoneValidationResult Validate(DnsZoneValidationContext context)
        {
            // String == is ordinal and case-sensitive, so Corp.local and corp.local are not
            // treated as the same zone.
            var foundDnsZone = context.OtherSegmentDnsZones.FirstOrDefault(x => x.Name == context.AddOrEditDnsZone.Name);
            if (foundDnsZone == null)
            {
                return DnsZoneValidationResult.Ok;
            }

            var errorMessage = Resources.EnteredDnsZoneIsAlreadyExists;
            return new DnsZoneValidationResult()
            {
                Type = DnsZoneValidationResultType.ValidationError,
                ErrorMessage = errorMessage
            };
        }
    }
}
