/*
 * Converts conflict entities into conflict DTOs, one way only, since building an entity from a DTO
 * throws. The fill step sets the DTO's conflict type first, because both the participant branch
 * and the properties step read its type number. For most conflict types the entity's participants
 * are listed directly and its properties string is copied unchanged. For unlinked-segment
 * conflicts there is no participant list: the properties string holds serialized chains of node
 * ids, which are loaded from the repository and re-serialized as chains of participant DTOs. One
 * participant builder serves both paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using static Lantevan.WinNcc.Core.SerializerHelper;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate.Extensions;

namespace Lantevan.WinNcc.EntityTranslators
{
    /// <summary>
    /// Транслятор конфликта.
    /// </summary>
    [Translator(typeof(ConflictDto), typeof(Conflict))]
    public class ConflictTranslator : BaseTranslator2<Conflict, ConflictDto>
    {
        #region Конструкторы

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ConflictTranslator"/>.
        /// </summary>
        /// <param name="repository">Хранилище сущностей.</param>
        /// <param name="licenseContainer">Контейнер лицензий.</param>
        public ConflictTranslator(IEntityRepository repository, ILicenseContainer licenseContainer)
            : base(repository, licenseContainer)
        {
        }
        #endregion

        #region Методы (protected)

        /// <summary>
        /// Создание сущности по объекту dto не поддерживается.
        /// </summary>
        /// <param name="dto">Объект dto.</param>
        /// <returns>Сущность.</returns>
        protected override Conflict CreateNewEntity(ConflictDto dto)
        {
            // Any call that would create a conflict entity from a DTO fails with
            // NotSupportedException, so conflicts can only flow from entity to DTO.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Заполнят dto-объект данными из сущности.
        /// </summary>
        /// <param name="entity">Сущность.</param>
        /// <param name="dto">Dto-объект.</param>
        protected override void FillDataFromEntityToDto(Conflict entity, ConflictDto dto)
        {
            dto.ConflictType = GetConflictType(entity);
            // Unlinked-segment conflicts leave Participants unset, because their nodes are
            // delivered as chains inside Properties instead.
            if (dto.ConflictType.ConflictTypeNumber != ConflictTypeNumber.UnlinkedSegments)
                dto.Participants = GetParticipants(entity.Participants);

            FillProperties(entity, dto);

            // The base translator's filling runs only after every conflict-specific field has been
            // set.
            base.FillDataFromEntityToDto(entity, dto);
        }
        #endregion

        #region Методы (private)

        /// <summary>
        /// Заполняет свойство "Свойства".
        /// </summary>
        /// <param name="entity">Сущность конфликта.</param>
        /// <param name="dto">DTO конфликта.</param>
        private void FillProperties(Conflict entity, ConflictDto dto)
        {
            // IsNullOrWhiteSpace already covers null and empty, so any blank value returns early
            // and leaves dto.Properties at its default.
            if (string.IsNullOrEmpty(entity.Properties) || string.IsNullOrWhiteSpace(entity.Properties)) return;

            if (dto.ConflictType.ConflictTypeNumber == ConflictTypeNumber.UnlinkedSegments)
            {
                // For this conflict type the stored string is a DataContract-serialized sequence
                // of id sequences, with one inner sequence per chain.
                var idsInChains = DataContractSerializer.Deserialize<IEnumerable<IEnumerable<int>>>(entity.Properties);
                var participantsDtoChains = new List<List<ParticipantDto>>();
                foreach (var idsInChain in idsInChains)
                {
                    // Each chain costs one repository query, so N chains produce N queries. The
                    // order and content of the resulting nodes are whatever that query returns.
                    var networkNodesInChain = GetNetworkNodesById(idsInChain);
                    participantsDtoChains.Add(GetParticipants(networkNodesInChain).ToList());
                }
                // The DTO receives a serialized list of participant lists in place of the raw id
                // chains, so clients read node names and identifiers without a further lookup.
                dto.Properties = DataContractSerializer.Serialize(participantsDtoChains);
                return;
            }

            // For every other conflict type the properties string is passed through unchanged.
            dto.Properties = entity.Properties;
        }

        /// <summary>
        /// Возвращает DTO для типа конфликта.
        /// </summary>
        /// <param name="entity">Конфликтующий объект.</param>
        /// <returns>DTO для типа конфликта.</returns>
        private ConflictTypeDto GetConflictType(Conflict entity)
        {
            var conflictType = new ConflictTypeDto();
            conflictType.Id = entity.ConflictType.Id;
            conflictType.IsForAllNetwork = entity.ConflictType.IsForAllNetwork;
            conflictType.ConflictSeverity = entity.ConflictType.ConflictSeverity;
            // Only the id, the network-wide flag and the severity are copied, and ChangeStamp is
            // explicitly left null.
            conflictType.ChangeStamp = null;
            return conflictType;
        }

        /// <summary>
        /// Возвращает сетевые узлы по их идентификаторам.
        /// </summary>
        /// <param name="networkNodesIds">Идентификаторы сетевых узлов.</param>
        /// <returns>Сетевые узлы с переданными идентификаторами.</returns>
        private IEnumerable<NetworkNode> GetNetworkNodesById(IEnumerable<int> networkNodesIds)
        {
            var queryObject = new QueryObject(DomainModel.NetworkNode);
            // The ids are materialised into a list so the In filter receives a concrete collection
            // rather than a lazy sequence.
            queryObject.Filters.AddProperty("ID", networkNodesIds.ToList(), FilterOperator.In);
            return Repository.GetEntityObjectsByQuery(queryObject).OfRealType<NetworkNode>();
        }

        /// <summary>
        /// Возвращает набор DTO, описывающих участников конфликта.
        /// </summary>
        /// <param name="participants">Участники конфликта.</param>
        /// <returns>Коллекция DTO, описывающих участников конфликта.</returns>
        private IList<ParticipantDto> GetParticipants(IEnumerable<NetworkObject> participants)
        {
            var participantsDto = new List<ParticipantDto>();
            foreach (var participant in participants)
            {
                // A participant that is neither a User nor a NetworkNode keeps the default
                // DomainModel and an empty identifier.
                var domainModel = default(DomainModel);
                var innerNetworkIdentifier = string.Empty;
                if (participant is User)
                {
                    domainModel = DomainModel.User;
                    // Each number is zero-padded to at least four hex digits, so network 0x12 with
                    // identifier 0x3A gives "0012003A". Values above 0xFFFF produce longer
                    // strings.
                    innerNetworkIdentifier = string.Format("{0:X4}{1:X4}", participant.NetworkNumber, ((User)participant).InnerNetworkIdentifier);
                }
                else if (participant is NetworkNode)
                {
                    var networkNode = (NetworkNode)participant;
                    domainModel = networkNode.GetDomainModel();
                    // Nodes take their domain model from GetDomainModel, and their identifier uses
                    // the same network-plus-inner hex format as users.
                    innerNetworkIdentifier = string.Format("{0:X4}{1:X4}", networkNode.NetworkNumber, networkNode.InnerNetworkIdentifier);
                }
                var participantDto = new ParticipantDto
                                     {
                                         Id = participant.Id,
                                         Name = participant.Name,
                                         InnerNetworkIdentifier = innerNetworkIdentifier,
                                         DomainModel = domainModel
                                     };
                participantsDto.Add(participantDto);
            }

            // The result keeps the input order and has one DTO per input participant, including
            // any of unrecognised type.
            return participantsDto;
        }
        #endregion
    }
}
