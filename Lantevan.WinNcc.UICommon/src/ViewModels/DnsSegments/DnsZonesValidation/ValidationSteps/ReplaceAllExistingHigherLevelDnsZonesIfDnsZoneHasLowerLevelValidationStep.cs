/*
 * Finds every other zone of the segment that lies beneath the new or edited zone. Instead of an
 * error, it returns all of them with ReplaceRequired so the caller can swap them for the broader
 * zone; otherwise it returns Ok.
 */
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.DnsSegments.DnsZonesValidation.ValidationSteps
{
    public class ReplaceAllExistingHigherLevelDnsZonesIfDnsZoneHasLowerLevelValidationStep : IDnsZoneValidationStep
    {   
        public DnsZoneValidationResult Validate(DnsZoneValidationContext context)
        {
            var foundDnsZones = context.OtherSegmentDnsZones.Where(x => IsHigherLevel(x, context.AddOrEditDnsZone)).ToList();
            if (foundDnsZones.Any())
            {
                return new DnsZoneValidationResult
                {
                    ZonesToReplace = foundDnsZones,
                    ErrorMessage = Resources.DnsZonesHaveBeenReplaced,
                    Type = DnsZoneValidationResultType.ReplaceRequired
                };
            }

            return DnsZoneValidationResult.Ok;
        }

        /// <summary>
        /// Mirror of the lower-level check: new zone corp.local matches existing a.corp.local and
        /// b.a.corp.local, but not corp.local itself or xcorp.local.
        /// </summary>
        private bool IsHigherLevel(DnsZoneDto dnsZone, DnsZoneDto addOrEditDnsZone)
        {
            return dnsZone.Name.EndsWith("." + addOrEditDnsZone.Name);
        }
    }
}
