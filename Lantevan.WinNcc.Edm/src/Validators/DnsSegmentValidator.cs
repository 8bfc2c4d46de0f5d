/*
 * Checks a DNS segment name before it is stored. The name's format is checked by
 * DnsSegmentNameValidator, then the repository is asked whether the name is taken, and new
 * segments also have the stored count checked. Each failed rule throws BusinessRuleException with
 * a resource message.
 */
using Lantevan.WinNcc.Contracts.Validation.DnsSegments;
using Lantevan.WinNcc.Exceptions;
using Unity;

namespace Lantevan.WinNcc.Edm.Validators
{
    public class DnsSegmentValidator
    {
        private const int MaxSegmentsCount = 100;

        private readonly IEntityRepository repository;

        [InjectionConstructor]
        public DnsSegmentValidator(IEntityRepository repository)
        {
            this.repository = repository;
        }

        public void Validate(string name)
        {
            DnsSegmentNameValidator.Validate(name);
            ValidateNameUniqueness(name);
        }

        public void ValidateNew(string name)
        {
            // Name errors are thrown before the count check runs, so a duplicate name is reported
            // even when the limit is reached.
            Validate(name);
            ValidateSegmentsMaxCount();
        }

        private void ValidateNameUniqueness(string name)
        {
            if (repository.SuchDnsSegmentExists(name))
            {
                throw new BusinessRuleException(Properties.Resources.DnsSegmentWithNameAlreadyExists);
            }
        }

        private void ValidateSegmentsMaxCount()
        {
            if (repository.GetDnsSegmentsCount() == MaxSegmentsCount)
            {
                throw new BusinessRuleException(Properties.Resources.DnsSegmentMaxCountExceedes);
            }
        }
    }
}
