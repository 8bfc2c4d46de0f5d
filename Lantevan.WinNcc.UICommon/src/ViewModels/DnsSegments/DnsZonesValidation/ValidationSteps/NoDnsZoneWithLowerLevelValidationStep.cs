/*
 * Rejects a new or edited DNS zone that lies beneath a zone already present among the segment's
 * other zones. The error text names the first such zone; when there is none, the result is Ok.
 */
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.DnsSegments.DnsZonesValidation.ValidationSteps
{
    public class NoDnsZoneWithLowerLevelValidationStep : IDnsZoneValidationStep
    {
        public DnsZoneValidationResult Validate(DnsZoneValidationContext context)
        {   
            var foundDnsZone = context.OtherSegmentDnsZones.FirstOrDefault(x => IsLowerLevel(x, context.AddOrEditDnsZone));
            if (foundDnsZone == null)
            {
                return DnsZoneValidationResult.Ok;
            }
            
            var errorMessage = string.Format(Resources.DnsZoneLevelCantBeHigherThanExisting, foundDnsZone.Name);
            return new DnsZoneValidationResult() 
            {
                Type = DnsZoneValidationResultType.ValidationError,
                ErrorMessage = errorMessage
            };
        }

        /// <summary>
        /// True when the probe name ends with a dot plus the existing name, e.g. existing
        /// corp.local and probe a.corp.local; the dot keeps xcorp.local from matching.
        /// </summary>
        private bool IsLowerLevel(DnsZoneDto dnsZone, DnsZoneDto probeDnsZone)
        {
            return probeDnsZone.Name.EndsWith("." + dnsZone.Name);
        }
    }
}
