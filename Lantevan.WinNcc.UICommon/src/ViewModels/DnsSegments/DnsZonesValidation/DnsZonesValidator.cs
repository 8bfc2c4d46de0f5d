/*
 * Runs a fixed, ordered chain of checks on one DNS zone being added or edited. Each step gets the
 * same DnsZoneValidationContext and returns a DnsZoneValidationResult, and the chain stops at the
 * first result that is not Ok. A result carries either an error message or a list of existing
 * zones the caller should remove.
 */
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.ModelContracts;
using Lantevan.WinNcc.UICommon.ViewModels.DnsSegments.DnsZonesValidation.ValidationSteps;

namespace Lantevan.WinNcc.UICommon.ViewModels.DnsSegments.DnsZonesValidation
{
    public class DnsZoneValidator
    {
        /// <summary>
        /// Order matters: a later step runs only when every earlier one returned Ok, so reordering
        /// changes which error the user sees first.
        /// </summary>
        private static readonly List<IDnsZoneValidationStep> dnsZonesOrderedValidationSteps = 
            new List<IDnsZoneValidationStep>()
                {
                    new NoSameDnsZoneValidationStep(),
                    new NoDnsZoneWithLowerLevelValidationStep(),
                    new NoDnsZoneIntersectsWithZoneInOtherSegmentsValidationStep(),
                    new ReplaceAllExistingHigherLevelDnsZonesIfDnsZoneHasLowerLevelValidationStep()
                };

        public static DnsZoneValidationResult Validate(DnsZoneValidationContext context)
        {
            DnsZoneValidationResult result = null;
            foreach (var step in dnsZonesOrderedValidationSteps)
            {
                result = step.Validate(context);
                if (result.Type != DnsZoneValidationResultType.Ok)
                {
                    return result;
                }
            }

            // When every step passes, the last step's own Ok result is returned, so anything it
            // put in ZonesToReplace reaches the caller.
            return result;
        }
    }

    public class DnsZoneValidationResult
    {
        public static DnsZoneValidationResult Ok
        {
            get
            {
                return new DnsZoneValidationResult()
                           {
                               Type = DnsZoneValidationResultType.Ok
                           };
            }
        }

        /// <summary>
        /// ZonesToReplace starts empty rather than null, so callers can iterate it without a null
        /// check.
        /// </summary>
        public DnsZoneValidationResult()
        {
            this.ZonesToReplace = new List<DnsZoneDto>();
        }

        public string ErrorMessage { get; set; }

        public DnsZoneValidationResultType Type { get; set; }

        public List<DnsZoneDto> ZonesToReplace { get; set; }
    }

    public class DnsZoneValidationContext
    {
        public IClientService ClientService { get; set; }

        public DnsZoneDto AddOrEditDnsZone { get; set; }

        public List<DnsZoneDto> OtherSegmentDnsZones { get; set; }

        public int DnsSegmentId { get; set; }
    }
}
