/*
 * Translates between DnsName entities and DnsNameDto objects for the generic translator contract.
 * Going to a DTO copies Id, ChangeStamp and Value. Going back either builds a new DnsName through
 * the factory or loads the stored one by Id. Conversion from a DTO to an entity key object is
 * always refused with an exception.
 */
using System;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.EntityTranslators
{
    [Translator(typeof (DnsNameDto), typeof (DnsName))]
    public class DnsNameTranslator : IBaseTranslator2
    {
        private readonly DnsNameFactory dnsNameFactory;

        private readonly IEntityRepository repository;

        /// <summary>
        /// Both dependencies are required, so a null for either fails here at construction instead
        /// of at first use.
        /// </summary>
        public DnsNameTranslator(IEntityRepository repository, DnsNameFactory dnsNameFactory)
        {
            if (repository == null)
            {
                throw new ArgumentNullException("repository");
            }
            if (dnsNameFactory == null)
            {
                throw new ArgumentNullException("dnsNameFactory");
            }

            this.dnsNameFactory = dnsNameFactory;
            this.repository = repository;
        }

        public DnsNameDto ConvertToDto(DnsName entity, bool convertAggregates = true)
        {
            var dto = new DnsNameDto();
            dto.Id = entity.Id;
            dto.ChangeStamp = entity.ChangeStamp;
            dto.Value = entity.Value;

            return dto;
        }

        public DnsName ConvertToEntity(DnsNameDto dto)
        {
            DnsName entity;

            // A non-positive Id marks a name that has not been stored yet, so only its Value is
            // used. For a stored name the DTO's Value is ignored and the repository copy is
            // returned unchanged.
            if (dto.Id <= 0)
            {
                entity = dnsNameFactory.Create(dto.Value);
            }
            else
            {
                entity = repository.GetById<DnsName>(dto.Id);
            }

            return entity;
        }

        public EntityKeyObject ConvertDtoToEntityObject(BaseDto dto)
        {
            // Always throws. The formatted resource message names this object and the entity it
            // belongs to.
            throw new InvalidOperationException(String.Format(Properties.Resources.ObjectCannotBeChangedDirectlyMessage, "Dns имя", "Сетевой узел"));
        }

        public BaseDto ConvertEntityObjectToDto(INccEntity2 entity, bool convertAggregates = true)
        {
            // The entity must be a DnsName; any other type fails the cast.
            return ConvertToDto((DnsName)entity);
        }

        /// <summary>
        /// Disposing the translator also disposes the repository passed to the constructor.
        /// </summary>
        public void Dispose()
        {
            repository.Dispose();
        }
    }
}
