/*
 * Reads all conflicts and their participants from the database and turns them into conflict DTOs.
 * GetConflicts runs one stored procedure and folds its rows by conflict Id. Each row may add one
 * participant through AddParticipant, and the first row for an Id also creates the conflict
 * through CreateConflict and GetConflictType. Properties are filled only after every row has been
 * read, because FillProperties needs each conflict's complete participant list to map participant
 * ids for unlinked-segment conflicts.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using static Lantevan.WinNcc.Core.SerializerHelper;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.Communication.Server.Pipelines
{
    /// <summary>
    /// Загружает конфликты из БД.
    /// </summary>
    public class ConflictsLoader
    {
        /// <summary>
        /// Контекст БД.
        /// </summary>
        private readonly IEntityRepository repository;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="repository">Контекст БД.</param>
        public ConflictsLoader(IEntityRepository repository)
        {
            this.repository = repository;
        }

        /// <summary>
        /// Загружает все конфликты.
        /// </summary>
        public IEnumerable<ConflictDto> GetConflicts()
        {
            var conflicts = new List<ConflictDto>();
            using (var connection = new Stubs.SqlServer.SqlConnection(this.repository.ConnectionString))
            {
                connection.Open();
                var propertiesDictionary = new Dictionary<ConflictDto, string>();
                // The procedure takes no parameters and uses a 600-second command timeout. Dapper
                // maps each result column onto the ConflictData property with the same name, and
                // ToList reads every row before any grouping starts.
                System.Collections.Generic.List<ConflictData> conflictsData = connection.Query<ConflictData>("[Ncc].[usp_GetConflicts]", null, null, true, 600, CommandType.StoredProcedure).ToList();
                foreach (ConflictData conflictData in conflictsData)
                {
                    // Rows that share a conflict Id are merged into one DTO, found by a linear
                    // search of the conflicts built so far; the result keeps the order in which
                    // each Id first appears.
                    ConflictDto conflict = conflicts.FirstOrDefault(x => x.Id == conflictData.Id);
                    if (conflict == null)
                    {
                        conflict = this.CreateConflict(conflictData);
                        conflicts.Add(conflict);
                    }

                    // When several rows of one conflict carry different Properties values, the
                    // value from the last row is kept.
                    propertiesDictionary[conflict] = conflictData.Properties;
                    this.AddParticipant(conflict, conflictData);
                }

                // This pass must follow the row loop, because the unlinked-segments branch looks
                // up participants by Id and would fail for participants whose rows had not yet
                // been read.
                foreach (var pair in propertiesDictionary)
                {
                    this.FillProperties(pair.Key, pair.Value);
                }
                return conflicts;
            }
        }

        private void AddParticipant(ConflictDto conflict, ConflictsLoader.ConflictData conflictData)
        {
            // Null, empty or whitespace-only names become an empty string.
            string conflictDataName = string.IsNullOrWhiteSpace(conflictData.Name) ? string.Empty : conflictData.Name;

            int networkIdentifier = conflictData.InnerNetworkIdentifier ?? 0;
            int remoteNetworkIdentifier = conflictData.NetworkNumber ?? 0;

            ParticipantDto participantDto = null;
            // The network number and the inner identifier are each written as at least four
            // uppercase hex digits, with a missing value taken as 0; for example, network number
            // 26 with identifier 5 gives "001A0005".
            string innerNetworkIdentifier = string.Format("{0:X4}{1:X4}", remoteNetworkIdentifier, networkIdentifier);
            // Only one participant is taken from a row, checked in this order: workstation,
            // endpoint, coordinator, user. A row with none of these ids adds no participant, but
            // its conflict is still created.
            if (conflictData.WorkstationId.HasValue)
            {
                participantDto = new ParticipantDto
                {
                    Id = conflictData.WorkstationId.Value,
                    Name = conflictDataName,
                    DomainModel = DomainModel.Workstation,
                    InnerNetworkIdentifier = innerNetworkIdentifier
                };
            }
            else if (conflictData.EndpointId.HasValue)
            {
                participantDto = new ParticipantDto
                {
                    Id = conflictData.EndpointId.Value,
                    Name = conflictDataName,
                    DomainModel = DomainModel.Endpoint,
                    InnerNetworkIdentifier = innerNetworkIdentifier
                };
            }
            else if (conflictData.CoordinatorId.HasValue)
            {
                participantDto = new ParticipantDto
                {
                    Id = conflictData.CoordinatorId.Value,
                    Name = conflictDataName,
                    DomainModel = DomainModel.Coordinator,
                    InnerNetworkIdentifier = innerNetworkIdentifier
                };
            }
            else if (conflictData.UserId.HasValue)
            {
                participantDto = new ParticipantDto
                {
                    Id = conflictData.UserId.Value,
                    Name = conflictDataName,
                    DomainModel = DomainModel.User,
                    InnerNetworkIdentifier = innerNetworkIdentifier
                };
            }

            if (participantDto != null)
            {
                conflict.Participants.Add(participantDto);
            }
        }

        private ConflictDto CreateConflict(ConflictData conflictData)
        {
            var conflict = new ConflictDto
            {
                Id = conflictData.Id,
                ConflictType = this.GetConflictType(conflictData)
            };
            return conflict;
        }

        private void FillProperties(ConflictDto dto, string properties)
        {
            // Only unlinked-segment conflicts rebuild their properties; every other type keeps the
            // string taken from the rows.
            if (dto.ConflictType.ConflictTypeNumber == ConflictTypeNumber.UnlinkedSegments)
            {
                // A separate repository is resolved from the service locator here and disposed at
                // the end of the block; it is distinct from the one passed to the constructor.
                using (IEntityRepository repository = ServiceLocator.Current.Resolve<IEntityRepository>())
                {
                    var queryObj = new Contracts.QueryObjects.QueryObject(DomainModel.Conflict);
                    queryObj.Filters["ConflictTypeId"] = ConflictTypeNumber.UnlinkedSegments;
                    // This takes the stored conflict of the AAM type whose Id matches dto.Id.
                    // First throws if none exists.
                    Conflict conflict = repository.GetEntityObjectsByQuery(queryObj).OfRealType<Conflict>().First(x => x.Id == dto.Id);
                    // The stored Properties holds a serialized collection of participant-id
                    // groups; each id is replaced by the matching participant DTO, and the whole
                    // structure is serialized again into dto.Properties.
                    var participantIdCollections =
                        DataContractSerializer
                            .Deserialize<IEnumerable<IEnumerable<int>>>(conflict.Properties);
                    var participantDtos = new List<List<ParticipantDto>>();
                    // ToDictionary throws if two participants of this conflict share an Id.
                    // Likewise, hash[item] throws KeyNotFoundException for a stored id that has no
                    // participant.
                    var hash = dto.Participants.ToDictionary(participantDto => participantDto.Id,
                                                              participantDto => participantDto);

                    foreach (IEnumerable<int> participantIdCollection in participantIdCollections)
                    {
                        var participantDtoCollection = participantIdCollection
                            .Select(item => hash[item]).ToList();
                        participantDtos.Add(participantDtoCollection);
                    }
                    dto.Properties = DataContractSerializer.Serialize(participantDtos);
                }
            }
            else
            {
                dto.Properties = properties;
            }
        }

        private ConflictTypeDto GetConflictType(ConflictData conflictData)
        {
            // Only the type Id, the network-wide flag and the severity are set; ChangeStamp is
            // left null.
            var conflictTypeDto = new ConflictTypeDto
            {
                Id = conflictData.ConflictTypeId,
                IsForAllNetwork = conflictData.IsForAllNetwork,
                ConflictSeverity = conflictData.ConflictSeverityId,
                ChangeStamp = null
            };
            return conflictTypeDto;
        }

        /// <summary>
        /// Holds one result row of the stored procedure. Rows with the same Id belong to one
        /// conflict, and each row can describe one participant.
        /// </summary>
        private class ConflictData
        {
            public int ConflictTypeId { get; set; }

            public bool IsForAllNetwork { get; set; }

            public ConflictSeverity ConflictSeverityId { get; set; }

            public string Name { get; set; }

            public int? InnerNetworkIdentifier { get; set; }

            public int? NetworkNumber { get; set; }

            public int? WorkstationId { get; set; }

            public int? CoordinatorId { get; set; }

            public int? UserId { get; set; }

            public int Id { get; set; }

            public string Properties { get; set; }

            public int? EndpointId { get; set; }
        }
    }
}
