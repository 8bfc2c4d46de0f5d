/*
 * Translates between NetworkGroupDto and NetworkGroup. New groups are built by the injected
 * factory from name, description and the network found by NetworkId, then added to the repository.
 * Updates copy the base fields and Description, and copy InnerNetworkIdentifier only when the DTO
 * carries one.
 */
namespace Lantevan.WinNcc.EntityTranslators
{
    #region

    using System;

    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Edm;

    #endregion

    [Translator(typeof(NetworkGroupDto), typeof(NetworkGroup))]
    public class NetworkGroupTranslator : NetworkObjectTranslator<NetworkGroup, NetworkGroupDto>
    {
        /// <summary>
        /// Source of new group entities, used only by CreateNewEntity.
        /// </summary>
        private readonly INetworkGroupFactory networkGroupFactory;

        public NetworkGroupTranslator(IEntityRepository repository, INetworkGroupFactory networkGroupFactory, ILicenseContainer licenseContainer)
            : base(repository, licenseContainer)
        {
            if (networkGroupFactory == null)
            {
                throw new ArgumentNullException("networkGroupFactory");
            }

            this.networkGroupFactory = networkGroupFactory;
        }

        protected override NetworkGroup CreateNewEntity(NetworkGroupDto dto)
        {
            // The argument order is name, description, network.
            var entity = this.networkGroupFactory.Create(dto.Name, dto.Description, this.GetNetwork(dto.NetworkId));
            this.Repository.Add(entity);
            return entity;
        }

        protected override void FillDataFromDtoToEntity(NetworkGroupDto dto, NetworkGroup entity)
        {
            base.FillDataFromDtoToEntity(dto, entity);

            entity.Description = dto.Description;

            // A null identifier in the DTO keeps the entity's current value; for example, null
            // leaves 12 unchanged, while 5 replaces it.
            int? innerNetworkIdentifier = dto.InnerNetworkIdentifier;
            if (innerNetworkIdentifier != null)
            {
                entity.InnerNetworkIdentifier = dto.InnerNetworkIdentifier.Value;
            }
        }

        protected override void FillDataFromEntityToDto(NetworkGroup entity, NetworkGroupDto dto)
        {
            base.FillDataFromEntityToDto(entity, dto);

            dto.Description = entity.Description;
            // Copied on every read, so the outgoing DTO always carries the entity's identifier.
            dto.InnerNetworkIdentifier = entity.InnerNetworkIdentifier;
        }
    }
}
