using System;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Net;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EntityTranslators.Properties;

namespace Lantevan.WinNcc.EntityTranslators
{
    /// <summary>
    ///     Entity translator for <see cref="TunnelIPRange" /> entities.
    /// </summary>
    [Translator(typeof (TunnelIPRangeDto), typeof (TunnelIPRange))]
    public class TunnelIPRangeTranslator : IBaseTranslator2
    {
        private const string CorrespondingEntityName = "Координатор";
        private const string EntityName = "Диапазон IP адреcов";
        private readonly IEntityRepository repository;
        private readonly TunnelIPRangeFactory tunnelIPRangeFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="TunnelIPRangeTranslator"/> class.
        /// </summary>
        /// <param name="repository">An entity object repository.</param>
        /// <param name="tunnelIPRangeFactory">A factory of <see cref="TunnelIPRange"/> objects.</param>
        public TunnelIPRangeTranslator(IEntityRepository repository, TunnelIPRangeFactory tunnelIPRangeFactory)
        {
            if (repository == null)
                throw new ArgumentNullException("repository");
            if (tunnelIPRangeFactory == null)
                throw new ArgumentNullException("tunnelIPRangeFactory");

            this.tunnelIPRangeFactory = tunnelIPRangeFactory;
            this.repository = repository;
        }

        /// <summary>Converts entity object to DTO object.</summary>
        /// <param name="entity">An entity object.</param>
        /// <returns>Converted DTO object.</returns>
        public TunnelIPRangeDto ConvertToDto(TunnelIPRange entity)
        {
            // IPLeft is always parsed, so a stored left address that is not a valid IP throws
            // ArgumentException here.
            var result = new TunnelIPRangeDto { Id = entity.Id, ChangeStamp = entity.ChangeStamp, IPLeft = MakeIPAdress(entity.LeftIP) };

            // A range with no right address becomes a single-address range, and IPRight stays
            // unset in the DTO.
            if (entity.RightIP != null)
                result.IPRight = MakeIPAdress(entity.RightIP);

            return result;
        }

        /// <summary>Converts DTO object to entity object.</summary>
        /// <param name="networkNode">A network node.</param>
        /// <param name="dto">A DTO object.</param>
        /// <returns>Converted entity object.</returns>
        public TunnelIPRange ConvertToEntity(NetworkNode networkNode, TunnelIPRangeDto dto)
        {
            // An Id of zero or less means a new range owned by the given node; any positive Id
            // loads the stored range and ignores the DTO addresses.
            if (dto.Id <= 0) return tunnelIPRangeFactory.Create(networkNode, dto.IPLeft, dto.IPRight);

            return repository.GetById<TunnelIPRange>(dto.Id);
        }

        #region IBaseTranslator Members

        /// <summary>Converts DTO object to entity object.</summary>
        /// <param name="dto">A DTO object.</param>
        /// <returns>Converted entity object.</returns>
        public EntityKeyObject ConvertDtoToEntityObject(BaseDto dto)
        {
            // Ranges are changed only through the node that owns them, so direct conversion always
            // throws.
            throw new InvalidOperationException(string.Format(Resources.ObjectCannotBeChangedDirectlyMessage, EntityName, CorrespondingEntityName));
        }

        /// <summary>Converts entity object to DTO object.</summary>
        /// <param name="entity">DTO object.</param>
        /// <param name="convertAggregates">Indicates whether aggregates should be converted.</param>
        /// <returns>Entity object.</returns>
        public BaseDto ConvertEntityObjectToDto(INccEntity2 entity, bool convertAggregates = true)
        {
            return ConvertToDto((TunnelIPRange)entity);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Performs disposing operation for child objects.
        /// </summary>
        public void Dispose()
        {
            // Disposing this translator also disposes the repository it was given.
            repository.Dispose();
        }

        #endregion

        /// <summary>
        /// TryParse accepts IPv4 and IPv6 text; a null or malformed value ends in ArgumentException
        /// carrying the input.
        /// </summary>
        private static IPAddress MakeIPAdress(string input)
        {
            IPAddress ipAddress;
            bool success = IPAddress.TryParse(input, out ipAddress);
            if (success) return ipAddress;

            throw new ArgumentException(string.Format(Resources.ValueCannotBeTransformedToIPAddress, input));
        }
    }
}
