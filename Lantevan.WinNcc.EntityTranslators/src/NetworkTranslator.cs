/*
 * Translates between NetworkDto and Network. New networks are created as trusted networks from the
 * DTO's name and number and added to the repository. Existing ones are fetched by Id through
 * GetNetwork and then overwritten from the DTO. Reading a network fills the DTO with coordinator,
 * parent and type data, plus the id of the NCC task registered in that network.
 */
namespace Lantevan.WinNcc.EntityTranslators
{
    #region

    using System;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Edm;

    #endregion

    /// <summary>Транслятор для типа <see cref="Network"/></summary>
    [Translator(typeof(NetworkDto), typeof(Network))]
    public class NetworkTranslator : NamedObjectTranslator<Network, NetworkDto>
    {
        /// <summary>
        /// Used only to create new networks.
        /// </summary>
        private readonly NetworkFactory networkFactory;

        /// <summary>Создает транслятор для типа <see cref="Network"/></summary>
        /// <param name="repository">Репозиторий сущностей ЦУС</param>
        /// <param name="networkFactory">Фабрика для сетей</param>
        /// <param name="licenseContainer">Контейнер лицензий</param>
        public NetworkTranslator(IEntityRepository repository, NetworkFactory networkFactory, ILicenseContainer licenseContainer)
            : base(repository, licenseContainer)
        {
            if (networkFactory == null)
            {
                throw new ArgumentNullException("networkFactory");
            }

            this.networkFactory = networkFactory;
        }

        protected override Network CreateNewEntity(NetworkDto dto)
        {
            /* Мы и так обязательно будем менять сетевой номер можно устанавливать доверенной, это сразу и сделает */
            Network entity = networkFactory.CreateTrustedNetwork(dto.Name, dto.Number, this.Repository, true);
            // The factory result is added to the repository here, so the caller receives an entity
            // that is already tracked.
            this.Repository.Add(entity);

            return entity;
        }

        protected override void FillDataFromDtoToEntity(NetworkDto dto, Network entity)
        {
            base.FillDataFromDtoToEntity(dto, entity);

            // Number and Description are always overwritten from the DTO.
            entity.Number = dto.Number;
            entity.Description = dto.Description;
            // Both a null id and an id that the repository does not resolve give null. In either
            // case the existing gate coordinator is left in place, so this method never clears it.
            Coordinator ownGateCoordinator = dto.OwnGateCoordinator == null ? null : Repository.GetById<Coordinator>(dto.OwnGateCoordinator.Value);
            if (ownGateCoordinator != null)
            {
                // SetOwnGateCoordinator is called only on a change; for example, entity 7 and DTO
                // 7 skip it, while entity 7 and DTO 9 set it.
                if (entity.OwnGateCoordinator == null || ownGateCoordinator.Id != entity.OwnGateCoordinator.Id)
                {
                    entity.SetOwnGateCoordinator(ownGateCoordinator, Repository);
                }
            }
        }

        protected override void FillDataFromEntityToDto(Network entity, NetworkDto dto)
        {
            base.FillDataFromEntityToDto(entity, dto);

            dto.Number = entity.Number;
            dto.IsOwnNetwork = entity.IsOwnNetwork;
            dto.OwnGateCoordinator = entity.OwnGateCoordinator == null ? null : entity.OwnGateCoordinator.Id;
            dto.TrustedGateCoordinator = entity.TrustedGateCoordinator == null ? null : entity.TrustedGateCoordinator.Id;
            dto.Description = entity.Description;
            dto.ParentId = entity.Parent == null ? null : entity.Parent.Id;
            int nccId;
            // The boolean result is ignored; only the out value is used.
            Repository.IsTaskRegisteredInNetwork(
                AppliedTaskNumber.Ncc, entity.Id, out nccId);
            // Zero becomes null, so an NCC id of 0 reads the same as no registration.
            dto.NccId = nccId != default(int) ? nccId : null;
            dto.NetworkType = entity.NetworkType;
            dto.SoftwareType = entity.SoftwareType;
            dto.MaxVer = entity.MaxVer;
        }

        /// <summary>
        /// Fetches the network by dto.Id through GetNetwork, fills it from the DTO, and returns the
        /// same instance.
        /// </summary>
        protected override Network ModifyExistingEntity(NetworkDto dto)
        {
            Network network = GetNetwork(dto.Id);
            FillDataFromDtoToEntity(dto, network);
            return network;
        }
    }
}
