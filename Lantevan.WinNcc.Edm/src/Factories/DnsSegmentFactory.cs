/*
 * Creates a named DNS segment with resolving turned on. The validator checks the name before
 * anything is built, then the segment is added to the repository and saved within the same call.
 */
using Lantevan.WinNcc.Edm.Validators;

using Unity;

namespace Lantevan.WinNcc.Edm.Factories
{
    public class DnsSegmentFactory
    {
        [InjectionConstructor]
        public DnsSegmentFactory(IEntityRepository repository, DnsSegmentValidator validator)
        {
            this.repository = repository;
            this.validator = validator;
        }

        public DnsSegment Create(string name)
        {
            validator.ValidateNew(name);
            var result = new DnsSegment
            {
                Name = name,
                UseResolving = true
            };

            // Save runs per call, so each created segment is saved individually.
            repository.Add(result);
            repository.Save();

            return result;
        }

        #region Private

        private readonly IEntityRepository repository;
        private readonly DnsSegmentValidator validator;

        #endregion
    }
}
