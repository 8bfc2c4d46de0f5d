using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Lantevan.WinNcc.Communication.Server.Pipelines.Attributes;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Journal;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Contracts.Templates;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Factories;
using Lantevan.WinNcc.Edm.Helpers;
using Lantevan.WinNcc.Edm.Journals;
using Lantevan.WinNcc.Edm.NHibernate;
using Lantevan.WinNcc.Edm.Repositories;
using Lantevan.WinNcc.EntityTranslators;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Workflow.ConflictManagement;
using Unity;
using Unity.Resolution;
using Dto = Lantevan.WinNcc.Contracts.Dto;
using Edm = Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Communication.Server.Pipelines
{
    /// <summary>
    /// Pipeline on retrieve operations.
    /// </summary>
    public class RetrievePipeline : IDisposable
    {
        /// <summary>
        /// The link to parameter <see cref="WinNcc.Contracts.QueryObjects.QueryObject"/>  in generated methods.
        /// </summary>
        private const string QueryParameterName = "query";

        /// <summary>
        /// The link to property <see cref="WinNcc.Contracts.QueryObjects.QueryObject.TargetType"/> 
        /// in generated methods, parameters of which have type <see cref="WinNcc.Contracts.QueryObjects.QueryObject"/>.
        /// </summary>
        private const string QueryTargetTypeParameterName = "query.TargetType";

        /// <summary>
        /// Conflict manager.
        /// </summary>
        private readonly IConflictManager conflictManager;

        /// <summary>
        /// Conflict loader.
        /// </summary>
        private readonly ConflictsLoader conslictsLoader;

        /// <summary>
        /// Journal  repository.
        /// </summary>
        private readonly IJournalRepository journalRepository;

        /// <summary>
        /// Licence container.
        /// </summary>
        private readonly ILicenseContainer licenseContainer;

        /// <summary>
        /// License expiration validator.
        /// </summary>
        private readonly LicenseExpirationValidator licenseExpirationValidator;

        /// <summary>
        /// License version validator.
        /// </summary>
        private readonly LicenseVersionValidator licenseVersionValidator;

        /// <summary>
        /// Entity repository.
        /// </summary>
        private readonly IEntityRepository repository;

        /// <summary>
        /// This cache is filled by the instance ConvertEntitiesToDto and emptied only through
        /// disposal in Dispose, so its translators share this pipeline's lifetime.
        /// </summary>
        private readonly Dictionary<Type, IBaseTranslator2> cachedTranslator = new Dictionary<Type, IBaseTranslator2>();

        /// <summary>
        /// Initializes a new instance of the <see cref="RetrievePipeline"/> class. 
        /// </summary>
        /// <param name="entityRepository">Entity repository.</param>
        /// <param name="journalRepository">Journal repository.</param>
        /// <param name="licenseContainer">Licenscontainer.</param>
        /// <param name="conslictsLoader">Conflict loader.</param>
        /// <param name="conflictManager">Conflict manager.</param>
        public RetrievePipeline(
            IEntityRepository entityRepository,
            IJournalRepository journalRepository,
            ILicenseContainer licenseContainer,
            ConflictsLoader conslictsLoader,
            IConflictManager conflictManager)
        {
            repository = entityRepository;
            this.journalRepository = journalRepository;
            this.licenseContainer = licenseContainer;
            this.conflictManager = conflictManager;
            this.conslictsLoader = conslictsLoader;
            // The expiration validator is given its own TimeServer, so expiry checks here use that
            // clock.
            licenseExpirationValidator = new LicenseExpirationValidator(new TimeServer());
            licenseVersionValidator = new LicenseVersionValidator();
        }

        /// <summary>
        /// Checks system conflicts and gets created and unsolved conflicts.
        /// </summary>
        /// <param name="conflictsToExclude">Conflicts to exclude.</param>
        /// <returns>Possible conflicts.</returns>        
        public IEnumerable<WinNcc.Contracts.Dto.ConflictDto> CheckAndGetConflicts(
            ConflictTypeNumber[] conflictsToExclude)
        {
            // Every defined conflict type is checked except the excluded ones. Except also drops
            // duplicates, and an empty exclusion array checks all types.
            var conflictsToCheck = Enum.GetValues(typeof(ConflictTypeNumber)).OfType<ConflictTypeNumber>().Except(conflictsToExclude);
            // The check runs before loading, so the loader below sees any conflicts this check
            // produces.
            conflictManager.Check(conflictsToCheck, null);

            var retrievedConflicts = conslictsLoader.GetConflicts();

            return retrievedConflicts;
        }

        /// <summary>
        /// Checks usage any way of coordinators or its endpoints when coordinators removing.
        /// </summary>
        /// <param name="request">Request contains Ids of checking coordinators, their endpoints and a flag, which indicates
        /// that endpoint id can't be equal to coordinator id.</param>
        /// <returns>List which contains result of usage every coordinator.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public IDictionary<int, UsageCheckResult> CheckCoordinatorsOnRemoving(CheckCoordinatorAndEndpointUsagesRequest request)
        {
            // The capacity is only a hint. CheckCoordinator and CheckCoordinatorEndpoint use
            // Dictionary.Add, which throws on a repeated key, so each id must appear only once in
            // NodeIds.
            var result = new Dictionary<int, UsageCheckResult>(request.NodeIds.Count);
            
            // The network list is materialized once here. It is reused both for the gate filter
            // and for finding the own network.
            var networks = repository.GetAll<Network>().ToArray();
            // Only foreign networks that have a gate coordinator are kept. CheckCoordinator relies
            // on this to read OwnGateCoordinator.Id without a null check.
            var networksWithOwnGate = networks.Where(n => !n.IsOwnNetwork && n.OwnGateCoordinator != null).ToArray();

            foreach (var nodeId in request.NodeIds)
            {
                // Ids that are not coordinators are skipped inside these helpers, so an id that
                // matches neither type gets no entry in the result.
                CheckCoordinator(nodeId, result, networksWithOwnGate);

                CheckCoordinatorEndpoint(nodeId, result);
            }

            // Single throws unless exactly one network is marked as own.
            var ownNetworkNumber = networks.Single(n => n.IsOwnNetwork).Number;

            // The pattern match skips both a null result and a node that is not a Workstation.
            if (repository.GetNodeWithNccTask(ownNetworkNumber) is Workstation workstation)
            {
                var coordinator = workstation.Coordinator;

                // The task flag is added only when that coordinator was part of the request, so no
                // entry is created for coordinators that were not asked about.
                if (result.ContainsKey(coordinator.Id))
                {
                    // The flags are combined with OR, so any usage flags already set for this
                    // coordinator are kept.
                    result[coordinator.Id] |= UsageCheckResult.Ncc;
                }
            }
            
            return result;
        }

        /// <summary>
        /// Checks license constraints for some domain object.
        /// </summary>
        /// <param name="domainModel">Domain object type.</param>
        /// <param name="networkId">Own network id.</param>
        /// <returns>True if object can be added to bd, else false.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public bool CheckLicenseConstraints(DomainModel domainModel, int networkId)
        {
            // Each call resolves a fresh factory through the service locator. Any domain model not
            // listed here throws ArgumentException.
            switch (domainModel)
            {
                case DomainModel.Coordinator:
                    return ServiceLocator.Current.Resolve<CoordinatorFactory>().CheckLicenseConstraint(networkId);
                case DomainModel.Workstation:
                    return ServiceLocator.Current.Resolve<WorkstationFactory>().CheckLicenseConstraint(networkId);
                case DomainModel.Endpoint:
                    return ServiceLocator.Current.Resolve<EndpointFactory>().CheckLicenseConstraint(networkId);
                case DomainModel.User:
                    return ServiceLocator.Current.Resolve<UserFactory>().CheckLicenseConstraint(networkId);
                default:
                    throw new ArgumentException("domainModel");
            }
        }

        /// <summary>
        /// Checks whether license objects are expired.
        /// </summary>
        /// <returns>Name of expired object.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public string CheckLicenseObjectsExpiration()
        {
            var ownLicense = this.licenseContainer.LicensePool.OwnLicense;
            return this.licenseExpirationValidator.CheckLicenseObjectsExpiration(ownLicense);
        }

        /// <summary>
        /// Free resources.
        /// </summary>
        [WebMethodPermission(AccessOperationType.NotDefined)]
        public void Dispose()
        {
            // The disposals run in order inside one try block, so an exception from one skips the
            // ones after it. The exception is logged and not rethrown.
            try
            {
                repository.Dispose();
                conflictManager.Dispose();
                foreach (var cachedTranslatorValue in cachedTranslator)
                {
                    cachedTranslatorValue.Value.Dispose();
                }
            }
            catch (Exception exception)
            {
                WinNccLogger.WriteError(exception, WinNccCategory.Infrastructure);
            }
        }

        /// <summary>
        /// Checks send keys and directories to underlying nodes is required or not.
        /// </summary>
        /// <returns><c>True</c> if there are nodes which require send keys and directories, <c>false</c> otherwise.</returns>
        public bool ExistsNodesForKeysAndDirectoriesSending()
        {
            var nodesExisted = repository.ExistsNodesForKeysAndDirectoriesSending();
            return nodesExisted;
        }

        /// <summary>
        /// Filters given networks nodes by given name filter.
        /// </summary>
        /// <param name="idsOfNodes">Networks nodes ids.</param>
        /// <param name="nameFilter">Name filter.</param>
        /// <returns>Coordinators which have input name in it's second name.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public IEnumerable<int> FilterNetworkNodesByName(
            IEnumerable<int> idsOfNodes,
            string nameFilter)
        {
            var ids = repository.FilterNetworkNodesByName(idsOfNodes, nameFilter);
            return ids;
        }

        /// <summary>
        /// Gets the count of link coordinators with coordinators in other network.
        /// </summary>
        /// <param name="firstNetworkId">First network id.</param>
        /// <param name="secondNetworkId">Second network id.</param>
        /// <returns>Count of coordinator links.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public int GetAmountOfCoordinatorLinksWithCoordinatorsInOtherNetwork(int firstNetworkId, int secondNetworkId)
        {
            WinNccLogger.WriteMethodParameters(string.Format("FirstNetworkId: {0}, SecondNetworkId: {1}", firstNetworkId, secondNetworkId), WinNccCategory.RetrievingData);
            var amount = repository.GetAmountOfCoordinatorLinksWithCoordinatorsInOtherNetwork(firstNetworkId, secondNetworkId);
            return amount;
        }

        /// <summary>
        /// Gets the count of division links with users in other network.
        /// </summary>
        /// <param name="firstNetworkId">First network id.</param>
        /// <param name="secondNetworkId">Second network id.</param>
        /// <returns>Count of division links.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public int GetAmountOfDivisionLinksWithUsersInOtherNetwork(int firstNetworkId, int secondNetworkId)
        {
            WinNccLogger.WriteMethodParameters(string.Format("FirstNetworkId: {0}, SecondNetworkId: {1}", firstNetworkId, secondNetworkId), WinNccCategory.RetrievingData);
            var amount = repository.GetAmountOfDivisionLinksWithUsersInOtherNetwork(firstNetworkId, secondNetworkId);
            return amount;
        }

        /// <summary>
        /// Gets objects witch have relation to given network.
        /// </summary>
        /// <param name="networkId">Network id.</param>
        /// <returns>Objects witch have relation to given network.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public IEnumerable<int> GetAmountOfExportedObjectsForNetwork(int networkId)
        {
            WinNccLogger.WriteMethodParameters(
                string.Format("NetworkId: {0}, ", networkId),
                WinNccCategory.RetrievingData);
            var objects = repository.GetAmountOfExportedObjectsForNetwork(networkId);
            return objects;
        }

        /// <summary>
        /// Gets the count of node links with nodes in other network.
        /// </summary>
        /// <param name="firstNetworkId">First network id.</param>
        /// <param name="secondNetworkId">Second network id.</param>
        /// <returns>Count of node links.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public int GetAmountOfNodeLinksWithNodesInOtherNetwork(int firstNetworkId, int secondNetworkId)
        {
            WinNccLogger.WriteMethodParameters(string.Format("FirstNetworkId: {0}, SecondNetworkId: {1}", firstNetworkId, secondNetworkId), WinNccCategory.RetrievingData);
            var amount = repository.GetAmountOfNodeLinksWithNodesInOtherNetwork(firstNetworkId, secondNetworkId);
            return amount;
        }

        /// <summary>
        /// Gets amount of objects satisfied the query.
        /// </summary>
        /// <param name="query">Requested objects.</param>
        /// <returns>Amount of objects.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public int GetAmountOfObjects(QueryObject query)
        {
            WinNccLogger.WriteMethodParameters(query, WinNccCategory.RetrievingData);
            var amount = repository.GetAmountOfObjectsByQuery(query);
            return amount;
        }

        /// <summary>
        /// Gets the count of user links with users and divisions in other networks.
        /// </summary>
        /// <param name="firstNetworkId">First network id.</param>
        /// <param name="secondNetworkId">Second network id.</param>
        /// <returns>Count of user links.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public int GetAmountOfUserLinksWithUsersAndDivisionsInOtherNetworks(int firstNetworkId, int secondNetworkId)
        {
            WinNccLogger.WriteMethodParameters(string.Format("FirstNetworkId: {0}, SecondNetworkId: {1}", firstNetworkId, secondNetworkId), WinNccCategory.RetrievingData);
            var amount = repository.GetAmountOfUserLinksWithUsersAndDivisionsInOtherNetworks(firstNetworkId, secondNetworkId);
            return amount;
        }

        /// <summary>
        /// Gets the count of workstation links with workstations in other network.
        /// </summary>
        /// <param name="firstNetworkId">First network id.</param>
        /// <param name="secondNetworkId">Second network id.</param>
        /// <returns>Count of workstation links.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public int GetAmountOfWorkstationLinksWithWorkstationsInOtherNetwork(int firstNetworkId, int secondNetworkId)
        {
            WinNccLogger.WriteMethodParameters(string.Format("FirstNetworkId: {0}, SecondNetworkId: {1}", firstNetworkId, secondNetworkId), WinNccCategory.RetrievingData);
            var amount = repository.GetAmountOfWorkstationLinksWithWorkstationsInOtherNetwork(firstNetworkId, secondNetworkId);
            return amount;
        }

        /// <summary>
        /// Gets the applied task group by applied task code.
        /// </summary>
        /// <param name="appliedTaskCode">The applied task code.</param>
        /// <returns>Applied task groups.</returns>
        public IEnumerable<AppliedTaskGroup> GetAppliedTaskGroupByAppliedTaskCode(int appliedTaskCode)
        {
            return repository.GetAppliedTaskGroupByAppliedTaskCode(appliedTaskCode);
        }

        /// <summary>
        /// Gets the applied tasks registration statistics.
        /// </summary>
        /// <param name="networkId">The network id.</param>
        /// <param name="nodeId">The node id.</param>
        /// <returns>Object, which contains information about registration count, license number and applied task numbers.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public Dto.AppliedTaskRegistrationStatisticsDto GetAppliedTaskRegistrationStatistics(int networkId, int nodeId)
        {
            WinNccLogger.WriteMethodParameters(
                string.Format("NetworkId: {0}, NodeId: {1}", networkId, nodeId),
                WinNccCategory.RetrievingData);
            var statisticsBuilder = new AppliedTaskRegistrationStatisticsBuilder(repository, licenseContainer, networkId, nodeId);
            return statisticsBuilder.BuildStatistics();
        }

        /// <summary>
        /// Loads participants list of the audit journal record.
        /// </summary>
        /// <param name="actionRecordId">The action record id.</param>
        /// <returns>List of the audit journal participants.</returns>        
        public IEnumerable<Contracts.Dto.EventParticipantDto> GetAuditJournalParticipants(int actionRecordId)
        {
            // The array is built eagerly, so the journal repository is read completely before the
            // method returns. ObjectType is parsed with the same rules as in
            // GetParticipantIdentifier.
            return journalRepository.GetParticipants(actionRecordId).Select(entity => new WinNcc.Contracts.Dto.EventParticipantDto
            {
                Name = entity.Name,
                Id = entity.Id,
                Identifier = GetParticipantIdentifier(entity),
                ParticipantDomainModel = string.IsNullOrEmpty(entity.ObjectType) ? DomainModel.None : (DomainModel)Enum.Parse(typeof(DomainModel), entity.ObjectType)
            }).ToArray();
        }

        /// <summary>
        /// Loads audit journals.
        /// </summary>
        /// <returns>Audit journals.</returns>        
        public IEnumerable<Dto.AuditJournalDto> GetAuditJournals()
        {
            return journalRepository.GetActionJournals().Select(
                                        entity =>
                                        {
                                            var auditJournal = new Dto.AuditJournalDto
                                            {
                                                Name = entity.DisplayName,
                                                Id = entity.Id
                                            };

                                            // Event group ids are cast directly to
                                            // AuditEventGroup, so the ids stored for event groups
                                            // are used as the enum values.
                                            auditJournal.AuditEventGroups.AddRange(entity.EventGroup.Select(ent => (AuditEventGroup)ent.Id));
                                            // Every property is copied, whereas envelope journals
                                            // copy only the properties used in filters.
                                            foreach (var propertiePair in entity.Properties)
                                            {
                                                auditJournal.Properties.Add(propertiePair.Key, propertiePair.Value);
                                            }

                                            return auditJournal;
                                        }).ToArray();
        }

        /// <summary>
        /// Gets conflicts.
        /// </summary>
        /// <returns>Conflicts.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public IEnumerable<Dto.ConflictDto> GetConflicts()
        {
            return conslictsLoader.GetConflicts();
        }

        /// <summary>
        /// Gets all coordinators and endpoint count.  
        /// </summary>
        /// <param name="networkId">Network id.</param>
        /// <returns>Count of coordinators and endpoints.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public int GetCoordinatorAndEndpointCount(int networkId)
        {
            return repository.GetCoordinatorAndEndpointCount(networkId);
        }

        /// <summary>
        /// Gets the coordinators which have links with coordinators in other network.
        /// </summary>
        /// <param name="firstNetworkId">First network id.</param>
        /// <param name="secondNetworkId">Second network id.</param>
        /// <returns>List of coordinators, which are linked with coordinators in other network.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public IEnumerable<Dto.CoordinatorDto> GetCoordinatorsLinkedWithNodesInOtherNetwork(int firstNetworkId, int secondNetworkId)
        {
            WinNccLogger.WriteMethodParameters(string.Format("FirstNetworkId: {0}, SecondNetworkId: {1}", firstNetworkId, secondNetworkId), WinNccCategory.RetrievingData);
            IEnumerable<Coordinator> coordinatorsInEntityObject = repository.GetCoordinatorsLinkedWithNodesInOtherNetwork(firstNetworkId, secondNetworkId);
            var resultCollection = new List<Dto.CoordinatorDto>();

            var coordinatorTraslator = ServiceLocator.Current.Resolve<IBaseTranslator2>(DomainModel.Coordinator.ToString());
            foreach (var coordinator in coordinatorsInEntityObject)
            {
                var convertedToDto = coordinatorTraslator.ConvertEntityObjectToDto(coordinator, false);
                resultCollection.Add((Dto.CoordinatorDto)convertedToDto);
            }

            return resultCollection;
        }

        /// <summary>
        /// Gets actual environment LCID by which data should be localized.
        /// </summary>
        /// <returns>LCID.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public int GetCurrentCultureLCID()
        {
            // If the repository lookup throws, the error is logged and the server thread's UI
            // culture is returned instead, so the caller always receives an LCID.
            try
            {
                return journalRepository.GetCurrentCultureLCID();
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, WinNccCategory.RetrievingData);
                return System.Threading.Thread.CurrentThread.CurrentUICulture.LCID;
            }
        }

        /// <summary>
        /// Gets database instance.
        /// </summary>
        /// <returns>The database instance.</returns>
        public string GetDatabaseInstanceName()
        {
            return repository.DatabaseInstanceName;
        }

        /// <summary>
        /// Gets default name of a specified object type.
        /// </summary>
        /// <param name="objectType">Domain model type.</param>
        /// <returns>Default name of the specified object Type.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public string GetDefaultName(DomainModel objectType)
        {
            // Coordinators and endpoints share the same base name. Any type not listed here gets
            // an empty string.
            switch (objectType)
            {
                case DomainModel.Coordinator:
                case DomainModel.Endpoint:
                    return repository.GetDefaultNameForNetworkNode(
                        "Coordinator",
                        " ");

                case DomainModel.Workstation:
                    return repository.GetDefaultNameForNetworkNode(
                        "Client",
                        " ");

                case DomainModel.User:
                    return repository.GetDefaultNameForUser(
                        "User",
                        " ");

                case DomainModel.Division:
                    return repository.GetDefaultNameForDivision(
                        "User Group",
                        " ");

                case DomainModel.NetworkGroup:
                    return repository.GetDefaultNameForNetworkGroup(
                        "Host Group",
                        " ");

                case DomainModel.TemplateContainer:
                    return repository.GetDefaultNameForTemplateContainer(
                        "Template",
                        " ");

                case DomainModel.DnsSegment:
                    return repository.GetDefaultNameForDnsSegment(
                        "DNS Servers Group",
                        " ");

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Gets the divisions which linked with users belonging to another network.
        /// </summary>
        /// <param name="firstNetworkId">First network id.</param>
        /// <param name="secondNetworkId">Second network id.</param>
        /// <returns>List of links.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public IEnumerable<Dto.DivisionDto> GetDivisionsLinkedUsersInOtherNetwork(int firstNetworkId, int secondNetworkId)
        {
            WinNccLogger.WriteMethodParameters(string.Format("FirstNetworkId: {0}, SecondNetworkId: {1}", firstNetworkId, secondNetworkId), WinNccCategory.RetrievingData);
            var entity = repository.GetDivisionsLinkedUsersInOtherNetwork(firstNetworkId, secondNetworkId);
            var translator = ServiceLocator.Current.Resolve<IBaseTranslator2>(DomainModel.Division.ToString());
            return entity.Cast<EntityKeyObject>().Select(item => translator.ConvertEntityObjectToDto((INccEntity2)item, false)).Select(baseDto => baseDto).Cast<Dto.DivisionDto>().ToList();
        }

        /// <summary>
        /// Gets count of Dns segments or return 0.
        /// </summary>
        /// <returns>Count of DNS segments.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public int GetDnsSegmentsCount()
        {
            return repository.GetDnsSegmentsCount();
        }

        /// <summary>
        /// Gets dns of wins servers.
        /// </summary>
        /// <param name="nameFilter">Name filter.</param>
        /// <param name="networkIds">Network ids.</param>
        /// <param name="dnsWinsAddressIds">DsnWins addres ids.</param>
        /// <param name="isDns">Dns or Wins.</param>
        /// <returns>Collection of Dns Wins servers.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public IEnumerable<Dto.DnsWinsServerDto> GetDnsWinsServerDto(string nameFilter, IEnumerable<int> networkIds,
            IEnumerable<int> dnsWinsAddressIds, bool isDns)
        {
            IEnumerable<DnsWinsAddress> servers;
            if (isDns)
            {
                servers = repository.GetDnsServers(nameFilter, networkIds, dnsWinsAddressIds);
            }
            else
            {
                servers = repository.GetWinsServers(nameFilter, networkIds, dnsWinsAddressIds);
            }

            var dtos = new List<Dto.DnsWinsServerDto>();
            // The translator is resolved with this pipeline's repository passed as its
            // "repository" constructor argument, so it reads from the same repository.
            var translator = ServiceLocator.Current.Resolve<DnsServerTranslator>(
                new ParameterOverride("repository", repository));

            foreach (var address in servers)
            {
                // DNS addresses go through the translator. WINS entries are built inline and read
                // NetworkNode and its Network, so both must be present on every WINS address.
                var dto = isDns
                    ? translator.ConvertToDto((DnsAddress)address, true)
                    : new Dto.DnsWinsServerDto()
                    {
                        Id = address.Id,
                        NetworkId = address.NetworkNode.NetworkId,
                        NetworkNodeId = address.NetworkNode.Id,
                        Name = address.NetworkNode.Name,
                        NetworkNodeInnerId = address.NetworkNode.InnerNetworkIdentifier,
                        NetworkName = address.NetworkNode.Network.Name,
                        NetworkNumber = address.NetworkNode.NetworkNumber,
                        Type = DomainModelMapper2.GetDomainModel(address.NetworkNode.GetRealType()),
                        Address = address.IpAddress,
                    };
                dtos.Add(dto);
            }

            return dtos;
        }

        /// <summary>
        /// Loads envelope journals.
        /// </summary>
        /// <returns>Envelope journals.</returns>        
        public IEnumerable<Contracts.Dto.EnvelopeJournalDto> GetEnvelopeJournals()
        {
            return journalRepository.GetEnvelopeJournals().Select(
                entity =>
                {
                    var envelopeJournal = new Dto.EnvelopeJournalDto
                    {
                        Name = entity.DisplayName,
                        Id = entity.Id
                    };
                    envelopeJournal.EnvelopeTypes.AddRange(entity.EnvelopeRecordTypes.Select(item => item.EnvelopeType));
                    // Only properties marked as used in filters are copied. Audit journals copy
                    // all of theirs.
                    foreach (var propertiePair in entity.Properties.Where(item => item.Value.IsUsedInFilter))
                    {
                        envelopeJournal.Properties.Add(propertiePair.Key, propertiePair.Value);
                    }

                    return envelopeJournal;
                }).ToArray();
        }

        /// <summary>
        /// Gets the envelope record contents.
        /// </summary>
        /// <param name="envelopeRecordId">The the envelope record id.</param>
        /// <returns>The list of object ids, which were sent.</returns>
        public IEnumerable<int> GetEnvelopeRecordContents(int envelopeRecordId)
        {
            return journalRepository.GetEnvelopeRecordContents(envelopeRecordId);
        }

        /// <summary>
        /// Gets envelope record id by transport name.
        /// </summary>
        /// <param name="transportName">The transport name.</param>
        /// <returns>The envelope record id.</returns>
        public int GetEnvelopeRecordIdByTransportName(string transportName)
        {
            return journalRepository.GetEnvelopeRecordIdByTransportName(transportName);
        }

        /// <summary>
        /// Gets exported nodes.
        /// </summary>
        /// <param name="trustedNetworkId">Id of network that is trusted.</param>
        /// <returns>Nodes that were exported to network with given Id.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public IEnumerable<Dto.NetworkNodeDto> GetExportedNodes(int trustedNetworkId)
        {
            WinNccLogger.WriteMethodParameters(string.Format("trustenNetworkId: {0}", trustedNetworkId), WinNccCategory.RetrievingData);
            // Each list is materialized before its translator is created, so the queries do not
            // run inside the using blocks.
            var exportedCoordinators = repository.GetExportedObjects<Coordinator>(trustedNetworkId).ToList();
            var exportedWorkstations = repository.GetExportedObjects<Workstation>(trustedNetworkId).ToList();
            var exportedEndpoints = repository.GetExportedObjects<Endpoint>(trustedNetworkId).ToList();
            var dtos = new List<Dto.NetworkNodeDto>();

            // Each translator is disposed at the end of its block. AddRange enumerates the Select
            // inside the block, so the conversion finishes before disposal.
            using (var translatorCoordinator = ServiceLocator.Current.Resolve<IBaseTranslator2>(DomainModel.Coordinator.ToString()))
            {
                // OfType silently drops any conversion result that is null or not a
                // NetworkNodeDto.
                dtos.AddRange(exportedCoordinators.Select(e => translatorCoordinator.ConvertEntityObjectToDto(e, false)).OfType<Dto.NetworkNodeDto>());
            }

            using (var translatorEndpoint = ServiceLocator.Current.Resolve<IBaseTranslator2>(DomainModel.Endpoint.ToString()))
            {
                dtos.AddRange(exportedEndpoints.Select(e => translatorEndpoint.ConvertEntityObjectToDto(e, false)).OfType<Dto.NetworkNodeDto>());
            }

            using (var translatorWorkstation = ServiceLocator.Current.Resolve<IBaseTranslator2>(DomainModel.Workstation.ToString()))
            {
                dtos.AddRange(exportedWorkstations.Select(e => translatorWorkstation.ConvertEntityObjectToDto(e, false)).OfType<Dto.NetworkNodeDto>());
            }

            return dtos;
        }

        /// <summary>
        /// Gets exported users.
        /// </summary>
        /// <param name="trustedNetworkId">Id of network that is trusted.</param>
        /// <returns>Users that were exported to network with given Id.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public IEnumerable<Contracts.Dto.UserDto> GetExportedUsers(int trustedNetworkId)
        {
            WinNccLogger.WriteMethodParameters(string.Format("trustenNetworkId: {0}", trustedNetworkId), WinNccCategory.RetrievingData);
            var exportedUsers = repository.GetExportedObjects<User>(trustedNetworkId).ToList();
            using (var userTranslator = ServiceLocatorExtesionsForTranslators.CreateTranslator2(ServiceLocator.Current, DomainModel.User))
            {
                // ToArray forces the conversion before the using block disposes the translator.
                // Returning a lazy sequence here would run it after disposal.
                return exportedUsers.Select(x => userTranslator.ConvertEntityObjectToDto(x, false)).OfType<Contracts.Dto.UserDto>().ToArray();
            }
        }
       
        /// <summary>
        /// Gets the groups of host, which links two network nodes.
        /// </summary>
        /// <param name="node1Id">Node id.</param>
        /// <param name="node2Id">Node id.</param>
        /// <returns>Groups of host.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public IEnumerable<Dto.NetworkGroupDto> GetGroupsWhichLinkNetworkNodes(int node1Id, int node2Id)
        {
            return repository.GetGroupsWhichLinkNetworkNodes(node1Id, node2Id);
        }

        /// <summary>
        /// Gets installation date. 
        /// </summary>
        /// <returns>Installation date.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public DateTime GetInstallationDate()
        {
            // Only the first stored installation date is used. Having no row at all throws a
            // DataStorageException.
            var installationDate = repository.GetAll<InstallationDate>().FirstOrDefault();
            if (installationDate == null)
            {
                throw new Exceptions.DataStorageException(WinNcc.Communication.Server.Properties.Resources.DataOfInstallationNotFoundInDatabase);
            }

            return installationDate.Date;
        }

        /// <summary>
        /// Gets license pools.
        /// </summary>
        /// <returns>License pools.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public Dto.LicensePoolDto GetLicensePool()
        {
            // The list is filtered three times below: a license without a network is the own
            // license, one whose network number equals the main network number is the main
            // license, and the remaining networked licenses form the list.
            var licenses = repository.GetAllLicenses();

            var licensesWithNetwork = licenses.Where(x => x.Network != null).ToList();
            var translator = ServiceLocatorExtesionsForTranslators.CreateTranslator2(ServiceLocator.Current, DomainModel.License);

            // SingleOrDefault throws if more than one license has no network. A missing own
            // license leaves the DTO null.
            var ownNetworkLicense = licenses.SingleOrDefault(x => x.Network == null);
            Dto.LicenseDto ownNetworkLicenseDto = null;
            if (ownNetworkLicense != null)
            {
                ownNetworkLicenseDto = (Dto.LicenseDto)translator.ConvertEntityObjectToDto(ownNetworkLicense, true);
            }

            Dto.LicenseDto mainNetworkLicenseDto = null;
            // SingleOrDefault throws if more than one networked license has NetworkNumber equal to
            // MainNetworkNumber. The main license is left out of the list built below.
            var mainNetworkLicense = licensesWithNetwork.SingleOrDefault(
                x => x.Content.NetworkInformation.NetworkNumber == x.Content.NetworkInformation.MainNetworkNumber);
            if (mainNetworkLicense != null)
            {
                mainNetworkLicenseDto = (Dto.LicenseDto)translator.ConvertEntityObjectToDto(mainNetworkLicense, true);
            }

            var networkLicenseDtos = new List<Dto.LicenseDto>(
                licensesWithNetwork.Where(x => x.Content.NetworkInformation.NetworkNumber != x.Content.NetworkInformation.MainNetworkNumber)
                    .Select(x => translator.ConvertEntityObjectToDto(x, true))
                    .OfType<Dto.LicenseDto>()
                    .ToList());

            var res = new Dto.LicensePoolDto(ownNetworkLicenseDto, mainNetworkLicenseDto, networkLicenseDtos);

            return res;
        }

        /// <summary>
        /// Gets license validation info.
        /// </summary>
        /// <returns>License validation info.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public Contracts.License.LicenseValidationInfo GetLicenseValidationInfo()
        {
            var licenses = repository.GetOwnLicense();
            // The expiry flag and the day count are both derived from this one expiration value.
            // The version check reads the license content instead.
            var expirationDateTime = licenses.GetExpireDateTime();
            var licenseValidationInfo = new Contracts.License.LicenseValidationInfo
                {
                    IsLicenseExpired = this.licenseExpirationValidator.IsLicenseExpired(expirationDateTime),
                    DaysToExpire = this.licenseExpirationValidator.GetDaysToExpire(expirationDateTime),
                    IsLicenseVersionObsolete = this.licenseVersionValidator.IsLicenseVersionObsolete(licenses.Content)
                };

            return licenseValidationInfo;
        }

        /// <summary>
        /// Gets network by own gateway coordinator found.
        /// </summary>
        /// <param name="ownGatewayCoordinatorId">Own gateway coordinator id.</param>
        /// <returns>Networks which use given gateway coordinator as own gateway coordinator.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public IEnumerable<Dto.NetworkDto> GetNetworkByOwnGatewayCoordinator(int ownGatewayCoordinatorId)
        {
            var networks = repository.GetNetworkByOwnGatewayCoordinator(ownGatewayCoordinatorId);
            // This uses the per-type cached conversion, and OfType drops anything that is not a
            // NetworkDto.
            return ConvertEntitiesToDto(networks, false).OfType<Dto.NetworkDto>();
        }

        /// <summary>
        /// Gets network groups of host.
        /// </summary>
        /// <param name="filterGroups">Make filter by groups or not.</param>
        /// <param name="nameFilter">Filter parameter.</param>
        /// <returns>Groups of host.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public IEnumerable<Dto.NetworkGroupDto> GetNetworkGroupsForKeysAndDirectoriesSending(
            bool filterGroups,
            string nameFilter)
        {
            var networkGroups = repository.GetNetworkGroupsForKeysAndDirectoriesSending(
                filterGroups,
                nameFilter);
            return networkGroups;
        }

        /// <summary>
        /// Gets groups of hosts containing network nodes.
        /// </summary>
        /// <param name="softwareUpdateType">Software update type.</param>
        /// <returns>Groups of hosts containing network nodes.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public IEnumerable<Dto.NetworkGroupDto> GetNetworkGroupsForSoftwareUpdate(SoftwareUpdateType softwareUpdateType)
        {
            var translator = ServiceLocator.Current.Resolve<IBaseTranslator2>(DomainModel.NetworkGroup.ToString());
            var networkNodes = repository.GetNetworkNodesForSoftwareUpdate(softwareUpdateType);
            // Distinct removes repeated node ids before the group lookup.
            var networkGroups = repository.GetNetworkGroupsOfNetworkNodes(networkNodes.Select(x => x.Id).Distinct());
            // Groups whose InnerNetworkIdentifier is 0 are excluded from the result.
            var result = networkGroups.Where(x => x.InnerNetworkIdentifier != 0).Select(
                x => (Dto.NetworkGroupDto)translator.ConvertEntityObjectToDto(x, true)).ToList();
            return result;
        }

        /// <summary>
        /// Gets Network nodes that registered a part of ncctask.nls.
        /// </summary>
        /// <returns>List of ids.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public IEnumerable<int> GetNetworkNodeIdsForCreateDictionaries()
        {
            var nodesIds = repository.GetNetworkNodeIdsForCreateDictionaries();
            return nodesIds;
        }

        /// <summary>
        /// Gets nodes that are effected by the DNS segment change.
        /// </summary>
        /// <param name="segment">The segment.</param>
        /// <returns>
        /// Collection of network nodes.
        /// </returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public IEnumerable<Dto.NetworkNodeDto> GetNetworkNodesAffectedByDnsSegmentChange(Dto.DnsSegmentDto segment)
        {
            WinNccLogger.WriteMethodParameters(
                string.Format("Segment: {0}, ", segment),
                WinNccCategory.RetrievingData);

            // The stored segment entity is compared against the incoming DTO, so segment.Id must
            // refer to an existing segment. The segment parameter itself must not be null, because
            // it is dereferenced here.
            var segmentEntity = repository.GetById<DnsSegment>(segment.Id);
            var analyzer = new DnsSegmentAnalyzer(repository);
            var requiresDnsServersModification = analyzer.GetNodesRequiresDnsServersModification(segment, segmentEntity);

            var requiresDnsZonesModification = analyzer.GetNodesRequiresDnsZonesModification(segment, segmentEntity);

            // Nodes that need both server and zone changes appear only once, because Union and
            // Distinct remove duplicates.
            var result = requiresDnsServersModification.AllNodesRequireModification.Union(requiresDnsZonesModification).Distinct().ToList();

            var coordinatorTranslator = ServiceLocator.Current.Resolve<IBaseTranslator2>(DomainModel.Coordinator.ToString());

            var workstationTranslator = ServiceLocator.Current.Resolve<IBaseTranslator2>(DomainModel.Workstation.ToString());

            var endpointTranslator = ServiceLocator.Current.Resolve<IBaseTranslator2>(DomainModel.Endpoint.ToString());

            var networkNodes = new List<Dto.NetworkNodeDto>();
            // The output is grouped by type: workstations first, then coordinators, then
            // endpoints. Nodes of any other type are dropped.
            networkNodes.AddRange(result.OfType<Workstation>().Select(x => (Dto.NetworkNodeDto)workstationTranslator.ConvertEntityObjectToDto(x, true)));
            networkNodes.AddRange(result.OfType<Coordinator>().Select(x => (Dto.NetworkNodeDto)coordinatorTranslator.ConvertEntityObjectToDto(x, true)));
            networkNodes.AddRange(result.OfType<Endpoint>().Select(x => (Dto.NetworkNodeDto)endpointTranslator.ConvertEntityObjectToDto(x, true)));

            return networkNodes;
        }

        /// <summary>
        /// Gets network nodes for software update.
        /// </summary>
        /// <param name="softwareUpdateType">Software update type.</param>
        /// <returns>Network nodes.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public IEnumerable<Dto.NetworkNodeDto> GetNetworkNodesForSoftwareUpdate(SoftwareUpdateType softwareUpdateType)
        {
            WinNccLogger.WriteMethodParameters(string.Format("SoftwareUpdateType: {0}", softwareUpdateType), WinNccCategory.RetrievingData);
            var networkNodes = repository.GetNetworkNodesForSoftwareUpdate(softwareUpdateType);
            return networkNodes;
        }

        /// <summary>
        /// Gets network nodes links.
        /// </summary>
        /// <param name="networNodeId">Network node Id to exclude it from the collection.</param>
        /// <param name="networkIds">Collection of network numbers to exclude links related to networks.</param>
        /// <param name="nameFilter">Network node names parameters: can be equal to parts of one network node name.</param>
        /// <param name="pageNumber">Number of requested page.</param>
        /// <param name="pageSize">Records count on page.</param>
        /// <returns>NetwokrNodeLinks.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public IEnumerable<Dto.NetworkNodesLinkDto> GetNetworkNodesLinksByFilter(
            int networNodeId,
            IEnumerable<int> networkIds,
            string nameFilter,
            int pageNumber,
            int pageSize)
        {
            var networkNodesLinks = repository.GetNetworkNodesLinksByFilter(
                networNodeId,
                networkIds,
                nameFilter,
                pageNumber,
                pageSize);

            return networkNodesLinks;
        }

        /// <summary>
        /// Gets network nodes whithout current users.
        /// </summary>
        /// <param name="networkNodeIds">Network nodes ids.</param>
        /// <param name="userIds">User ids.</param>
        /// <returns>Network nodes Ids.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public IEnumerable<int> GetNetworkNodesWhithoutCurrentUsers(IEnumerable<int> userIds, IEnumerable<int> networkNodeIds)
        {
            // Both id sequences are materialized into lists before being passed on.
            var idsOfNetworkNodesWhithoutCurrentUser = repository.GetNetworkNodesWhithoutCurrentUsers(userIds.ToList(), networkNodeIds.ToList());
            return idsOfNetworkNodesWhithoutCurrentUser;
        }

        /// <summary>
        /// Gets network nodes with registred users.
        /// </summary>
        /// <returns>Network nodes.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public IEnumerable<Dto.NetworkNodeDto> GetNetworkNodesWithRegistredUsers()
        {
            return repository.GetNetworkNodesWithRegistredUsers();
        }

        /// <summary>
        /// Gets information for network statistics.
        /// </summary>
        /// <param name="networkId">Network id.</param>
        /// <returns>The information for network statistics object.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public Dto.NetworkStatisticsDto GetNetworkStatistics(int networkId)
        {
            WinNccLogger.WriteMethodParameters(string.Format("NetworkId: {0}", networkId), WinNccCategory.RetrievingData);
            var networkStatisticsBuilder = new NetworkStatisticsBuilder(repository, licenseContainer, networkId);
            return networkStatisticsBuilder.BuildNetworkStatistics();
        }

        /// <summary>
        /// Gets network nodes links related to network in trust.
        /// </summary>
        /// <param name="networkNodeId">Network node id to exclude it from the collection.</param>
        /// <param name="networkId">Network id from which distribution is wanted.</param>
        /// <returns>NetwokrNodeLinks.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public IEnumerable<Dto.NetworkNodesLinkDto> GetNetwrokNodesLinksWithTrustedNetwork(
              int networkNodeId,
              int networkId)
        {
            IEnumerable<NetworkNodesLink> networkNodesLinksInEntityObject = repository.GetNetwrokNodesLinksWithTrustedNetwork(networkNodeId, networkId);
            var resultCollection = new List<Dto.NetworkNodesLinkDto>();

            var networkNodesLinkTranslator = ServiceLocator.Current.Resolve<IBaseTranslator2>(DomainModel.NetworkNodesLink.ToString());
            foreach (var networkNodesLink in networkNodesLinksInEntityObject)
            {
                var convertedNetworkNodesLinkToDto = networkNodesLinkTranslator.ConvertEntityObjectToDto(networkNodesLink, false);
                resultCollection.Add((Dto.NetworkNodesLinkDto)convertedNetworkNodesLinkToDto);
            }

            return resultCollection;
        }

        /// <summary>
        /// Gets nodes which is registered a part of applied task.
        /// </summary>
        /// <param name="appliedTaskId">Id of applied task, can't be null.</param>
        /// <param name="nodeName">Network nodes or gateway coordinator name or it part for filter, or null if not needed.</param>
        /// <param name="pageNumber">Number of requested page.</param>
        /// <param name="pageSize">Records count on page.</param>
        /// <returns>List of network nodes.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public IEnumerable<Dto.NetworkNodeDto> GetNodesRegisteredInAppliedTask(int appliedTaskId, string nodeName, int pageNumber, int pageSize)
        {
            return repository.GetNodesRegisteredInAppliedTask(appliedTaskId, nodeName, pageNumber, pageSize);
        }

        /// <summary>
        /// Retrieves all nodes (<see cref="Dto.NetworkNodeDto"/>) that uses segments from the
        /// given <paramref name="segmentIds"/> array.
        /// </summary>
        /// <param name="segmentIds">The segment ids.</param>
        /// <returns>All nodes (<see cref="Dto.NetworkNodeDto"/>) that uses one of DNS segments with given
        /// ids.</returns>
        public List<Dto.NetworkNodeDto> GetNodesUsesDnsSegments(List<int> segmentIds)
        {
            return ConvertEntitiesToDto(repository.GetNetworkNodesWithDnsSegments(segmentIds), false).OfType<Dto.NetworkNodeDto>().ToList();
        }

        /// <summary>
        /// Gets not linked users by filter.
        /// </summary>
        /// <param name="userId">User id (exclude it from the collection).</param>
        /// <param name="networkIds">Colection of network ids (exclude users of the networks).</param>
        /// <param name="nameFilter">User names parameters: can be equal to parts of one user name.</param>
        /// <param name="pageNumber">Number of requested page.</param>
        /// <param name="pageSize">Records count on page.</param>
        /// <returns>User links.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public IEnumerable<Dto.UserDto> GetNotLinkedUsersByFilter(int userId, IEnumerable<int> networkIds, string nameFilter, int pageNumber, int pageSize)
        {
            return repository.GetNotLinkedUsersByFilter(userId, networkIds, nameFilter, pageNumber, pageSize);
        }

        /// <summary>
        /// Gets ids of objects which satisfy the query.     
        /// </summary>
        /// <param name="query">Requested objects.</param>
        /// <returns>Ids of satisfied objects.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public IEnumerable<int> GetObjectIds(QueryObject query)
        {
            WinNccLogger.WriteMethodParameters(query, WinNccCategory.RetrievingData);
            var ids = repository.GetObjectIdsByQuery(query);
            return ids;
        }

        /// <summary>
        /// Gets objects which satisfy the query.     
        /// </summary>
        /// <param name="query">Requested objects.</param>
        /// <returns>Requested objects.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public IEnumerable<Dto.BaseDto> GetObjects(QueryObject query)
        {
            WinNccLogger.WriteMethodParameters(query, WinNccCategory.RetrievingData);
            // The query is logged before the null check, so a null query reaches the logger first.
            if (query == null)
            {
                throw new ArgumentNullException(QueryParameterName);
            }

            if (query.TargetType == null)
            {
                throw new ArgumentException(WinNcc.Communication.Server.Properties.Resources.TypeOfResultObjectsNotSpecified, QueryTargetTypeParameterName);
            }

            // A TargetType of None is rejected separately from a missing one, and the two cases
            // use different messages.
            if (query.TargetType == DomainModel.None)
            {
                throw new ArgumentException(WinNcc.Communication.Server.Properties.Resources.TypeOfResultObjectsNotSpecifiedDomainModelNone, QueryTargetTypeParameterName);
            }

            using (var translator = ServiceLocatorExtesionsForTranslators.CreateTranslator2(
                            ServiceLocator.Current,
                            query.TargetType.Value))
            {
                // The entities are materialized before conversion, because the static overload needs
                // an array for its length check.
                var entities = repository.GetEntityObjectsByQuery(query).ToArray();
                // If no translator exists for the target type, conversion falls back to resolving a
                // translator per entity runtime type.
                if (translator != null)
                {
                    return ConvertEntitiesToDto(entities, translator, query.IsDeepLoad);
                }
                return this.ConvertEntitiesToDto(entities, query.IsDeepLoad);
            }
        }

        /// <summary>
        /// Returns available license values for own network.
        /// </summary>
        /// <returns>The LicenseDto.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public Dto.LicenseDto GetOwnNetworkAvailableLicenseValues()
        {
            var ownLicenseAvailableValuesBuilder = new OwnLicenseAvailableValuesBuilder(repository, licenseContainer);
            return ownLicenseAvailableValuesBuilder.GetOwnNetworkAvailableLicenseValues();
        }

        /// <summary>
        /// Returns used license values for own network.
        /// </summary>
        /// <returns>The LicenseDto.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public Dto.LicenseDto GetOwnNetworkUsedLicenseValues()
        {
            var ownLicenseAvailableValuesBuilder = new OwnLicenseAvailableValuesBuilder(repository, licenseContainer);
            return ownLicenseAvailableValuesBuilder.GetOwnNetworkUsedLicenseValues();
        }

        /// <summary>
        /// Retrieves all network nodes which can register applied tasks and fills
        /// <see cref="Dto.NetworkNodeDto.Id"/>,
        /// <see cref="Dto.NetworkNodeDto.InnerNetworkIdentifier"/>,
        /// <see cref="Dto.NetworkNodeDto.Name"/>
        /// properties.
        /// </summary>
        /// <param name="networkNodeIds">Identifiers of network nodes to retrieve.</param>
        /// <returns>Network nodes dtos that corresponds to the supplied identifiers.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public IEnumerable<Dto.NetworkNodeDto> GetSimpleNetworkNodeDtoByIds(IEnumerable<int> networkNodeIds)
        {
            var allCoordinators = repository.GetSimpleCoordinatorDtoByIdList(networkNodeIds);
            var allWorkstations = repository.GetSimpleWorkstationDtoByIdList(networkNodeIds);
            var allEndpoints = repository.GetSimpleEndpointDtoByIdList(networkNodeIds);

            // Union removes DTOs that compare equal, so an id found in more than one list is
            // returned at most once under the DTO's equality rules.
            return allCoordinators.Union(allWorkstations).Union(allEndpoints);
        }

        /// <summary>
        /// Retrieves all users and fills
        /// <see cref="Dto.UserDto.Id"/>,
        /// <see cref="Dto.UserDto.Name"/>
        /// properties.
        /// </summary>
        /// <param name="userIds">Identifiers of users to retrieve.</param>
        /// <returns>User dtos that corresponds to the supplied identifiers.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public IEnumerable<Dto.UserDto> GetSimpleUserDtoByIds(IEnumerable<int> userIds)
        {
            var allUsers = repository.GetSimpleUserDtoByIdList(userIds);

            return allUsers;
        }

        /// <summary>
        /// Gets software updates without content.
        /// </summary>
        /// <returns>Software updates with empty content without content, just with Id.</returns>
        public IEnumerable<Dto.SoftwareUpdateDto> GetSoftwareUpdatesWithoutContent()
        {
            var softwareUpdates = repository.GetSoftwareUpdatesWithoutContent();
            var resultCollection = new List<Dto.SoftwareUpdateDto>();

            var translator = ServiceLocator.Current.Resolve<IBaseTranslator2>(DomainModel.SoftwareUpdate.ToString());
            foreach (var softwareUpdate in softwareUpdates)
            {
                var convertedToDto = translator.ConvertEntityObjectToDto(softwareUpdate, true);
                resultCollection.Add((Dto.SoftwareUpdateDto)convertedToDto);
            }

            return resultCollection;
        }

        /// <summary>
        /// Gets the list of templates that are affected by the DNS segment change.
        /// </summary>
        /// <param name="segment">The segment.</param>
        /// <returns>
        /// Collection of templates.
        /// </returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public IEnumerable<Dto.NamedDto> GetTemplatesAffectedByDnsSegmentChange(Dto.DnsSegmentDto segment)
        {
            WinNccLogger.WriteMethodParameters(
                string.Format("Segment: {0}, ", segment),
                WinNccCategory.RetrievingData);

            var segmentEntity = repository.GetById<DnsSegment>(segment.Id);
            var analyzer = new DnsSegmentAnalyzer(repository);
            var templateTranslator = ServiceLocator.Current.Resolve<IBaseTranslator2>(DomainModel.TemplateContainer.ToString());
            var allTemplatesRequiresNameModification =
                analyzer.GetTemplatesRequiresDnsServersModifications(segment, segmentEntity, false).AllTemplatesRequireModification;

            return allTemplatesRequiresNameModification.Select(x => (Dto.NamedDto)templateTranslator.ConvertEntityObjectToDto(x, true)).ToList();
        }

        /// <summary>
        /// Retrieves all templates (<see cref="Dto.TemplateContainerDto"/>) that uses
        /// segments from the given <paramref name="segmentIds"/> array.
        /// </summary>
        /// <param name="segmentIds">The segment ids.</param>
        /// <returns>All templates (<see cref="Dto.TemplateContainerDto"/>) that uses one of
        /// DNS segments with given ids.</returns>
        public List<Dto.TemplateContainerDto> GetTemplatesUsesDnsSegments(List<int> segmentIds)
        {
            return ConvertEntitiesToDto(repository.GetTemplatesUsesDnsSegments(segmentIds), false).OfType<Dto.TemplateContainerDto>().ToList();
        }

        /// <summary>
        /// Gets user links by filter.
        /// </summary>
        /// <param name="userId">User id.</param>
        /// <param name="networkIds">Colection of network ids.</param>
        /// <param name="nameFilter">User names parameters: can be equal to parts of one user name.</param>
        /// <param name="pageNumber">Number of requested page.</param>
        /// <param name="pageSize">Records count on page.</param>
        /// <returns>User links.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public IEnumerable<Dto.UserUserLinkDto> GetUserLinksByFilter(int userId, IEnumerable<int> networkIds, string nameFilter, int pageNumber, int pageSize)
        {
            return repository.GetUserLinksByFilter(userId, networkIds, nameFilter, pageNumber, pageSize);
        }

        /// <summary>
        /// Gets the users which have links with users in other network.
        /// </summary>
        /// <param name="firstNetworkId">First network id.</param>
        /// <param name="secondNetworkId">Second network id.</param>
        /// <returns>List of users, which are linked with users in other network.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public IEnumerable<Dto.UserDto> GetUsersLinkedWithDivisionsInOtherNetwork(int firstNetworkId, int secondNetworkId)
        {
            WinNccLogger.WriteMethodParameters(string.Format("FirstNetworkId: {0}, SecondNetworkId: {1}", firstNetworkId, secondNetworkId), WinNccCategory.RetrievingData);
            var result = repository.GetUsersLinkedWithDivisionsInOtherNetwork(firstNetworkId, secondNetworkId);
            return result;
        }

        /// <summary>
        /// Gets the links for the user, who linked with users in trusted network.
        /// </summary>
        /// <param name="userId">Id of the user with links to networks, which is trusted.</param>
        /// <param name="trustedNetworkId">Network in trust.</param>
        /// <returns>Users links.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public IEnumerable<Dto.UserUserLinkDto> GetUsersLinkedWithUserInOtherNetwork(int userId, int trustedNetworkId)
        {
            WinNccLogger.WriteMethodParameters(string.Format("UserId: {0}, TrustedNetworkId: {1}", userId, trustedNetworkId), WinNccCategory.RetrievingData);
            var linkedWithUserInOtherNetwork = repository.GetUsersLinkedWithUserInOtherNetwork(
                userId,
                trustedNetworkId);
            return linkedWithUserInOtherNetwork;
        }

        /// <summary>
        /// Gets users registered in division.
        /// </summary>
        /// <param name="divisionId">Division id.</param>
        /// <param name="userId">User id.</param>
        /// <param name="divisionName">Division name for filter.</param>
        /// <param name="userName">User name for filter.</param>
        /// <param name="pageNumber">Number of requested page.</param>
        /// <param name="pageSize">Records count on page.</param>
        /// <returns>Users registered in division.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public IEnumerable<Dto.UserDivisionRegistrationDto> GetUsersRegisteredInDivision(int? divisionId, int? userId, string divisionName, string userName, int pageNumber, int pageSize)
        {
            return repository.GetUsersRegisteredInDivision(divisionId, userId, divisionName, userName, pageNumber, pageSize);
        }

        /// <summary>
        /// Get Dto object of user who registered on network nodes.
        /// </summary>
        /// <param name="networkNodeIds">Network nodes id.</param>
        /// <returns>Collection of Id users.</returns>
        public List<Dto.UserDto> GetUsersRegistredOnNetworkNodes(IEnumerable<int> networkNodeIds)
        {
            return repository.GetSimpleUsersRegistredOnNetworkNodes(networkNodeIds.ToList());
        }

        /// <summary>
        /// Gets the workstations which link with coordinators in other network.
        /// </summary>
        /// <param name="firstNetworkId">First network id.</param>
        /// <param name="secondNetworkId">Second network id.</param>
        /// <returns>List of workstations, which are linked with coordinators in other network.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public IEnumerable<Dto.WorkstationDto> GetWorkstationsLinkedWithNodesInOtherNetwork(int firstNetworkId, int secondNetworkId)
        {
            WinNccLogger.WriteMethodParameters(string.Format("FirstNetworkId: {0}, SecondNetworkId: {1}", firstNetworkId, secondNetworkId), WinNccCategory.RetrievingData);
            var workstationsInEntityObject = repository.GetWorkstationsLinkedWithNodesInOtherNetwork(firstNetworkId, secondNetworkId);
            return workstationsInEntityObject;
        }

        /// <summary>
        /// Has no user links with any of trusted nodes.
        /// </summary>
        /// <param name="networkNodeId">Network node id.</param>
        /// <param name="trustedNetworkNodeIds">Trusted network node ids.</param>
        /// <returns>Users not linked with trusted nodes.</returns>
        public bool HasNoUserLinksWithAnyOfTrustedNodes(int networkNodeId, IEnumerable<int> trustedNetworkNodeIds)
        {
            var hasNotUsersLinks = repository.HasNoUserLinksWithAnyOfTrustedNodes(networkNodeId, trustedNetworkNodeIds);
            return hasNotUsersLinks;
        }

        /// <summary>
        /// Determines whether DNS zone name intersects with zone name in other DNS segments.
        /// </summary>
        /// <param name="selfSegmentId">The self segment id.</param>
        /// <param name="zoneName">Name of the zone.</param>
        /// <returns><c>true</c> if zone name intersects with zone name in other DNS segment, <c>false</c> otherwise.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public bool IsDnsZoneIntersectsWithZoneInOtherSegments(int selfSegmentId, string zoneName)
        {
            return repository.IsDnsZoneIntersectsWithZoneInOtherSegments(selfSegmentId, zoneName);
        }

        /// <summary>
        /// Determines whether network node with specified role and address is registered.
        /// </summary>
        /// <param name="networkNumber">The network number.</param>
        /// <param name="address">The address.</param>
        /// <param name="role">The role.</param>
        /// <returns>
        /// <c>true</c> if network node with specified role and address is registered; otherwise, <c>false</c>.
        /// </returns>
        public bool IsNetworkNodeWithAddressRegisteredInRole(int networkNumber, string address, AppliedTaskNumber role)
        {
            Network network = repository.GetNetworkByNumber(networkNumber);
            IEnumerable<NetworkNode> networkNodes = repository.GetNetworkNodesWithAppliedTask(network.Id, role);
            // A null node collection is treated as "not registered". Matching compares the whole
            // NetworkAddress string for equality.
            return networkNodes == null ? false : networkNodes.Select(nn => nn.NetworkAddress).Contains(address);
        }

        /// <summary>
        /// Determines whether network node with specified role and address is registered.
        /// </summary>
        /// <param name="networkNumber">The network number.</param>
        /// <param name="coordinatorNumber">The coordinator number.</param>
        /// <param name="numberOnCoordinator">The number on coordinator.</param>
        /// <param name="role">The role.</param>
        /// <returns>
        /// <c>true</c> if network node with specified role and address is registered; otherwise, <c>false</c>.
        /// </returns>
        public bool IsNetworkNodeWithAddressRegisteredInRole(int networkNumber, int coordinatorNumber, int numberOnCoordinator, AppliedTaskNumber role)
        {
            bool isSuchNetworkNodeExists = repository.IsNetworkNodeWithAddressRegisteredInRole(
                networkNumber,
                coordinatorNumber,
                numberOnCoordinator,
                role);
            return isSuchNetworkNodeExists;
        }

        /// <summary>
        /// Checks node name or network group name uniquiness.
        /// </summary>
        /// <param name="name">Node or network group name.</param>
        /// <param name="id">Id of this node or group.</param>
        /// <param name="networkId">Network id.</param>
        /// <returns><c>True</c> if name is unique, <c>false</c> otherwise.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public bool IsNodeOrNetworkGroupNameUniqueInNetwork(string name, int id, int networkId)
        {
            return !repository.SuchNetworkNodeOrNetworkGroupExists(name, id, networkId);
        }

        /// <summary>
        /// Checks user alias name uniqueness.
        /// </summary>
        /// <param name="aliasId">Alias id.</param>
        /// <param name="aliasName">Alias name.</param>
        /// <returns><c>True</c> if name is unique, <c>false</c> otherwise.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public bool IsUserAliasUniqueInNetwork(int aliasId, string aliasName)
        {
            return repository.IsUserAliasUniqueInNetwork(aliasId, aliasName);
        }

        /// <summary>
        /// Checks user or user group name uniquiness.
        /// </summary>
        /// <param name="name">User name or user group name.</param>
        /// <param name="id">Id of this user or user group.</param>
        /// <param name="networkId">Network id.</param>
        /// <returns><c>True</c> if name is unique, <c>false</c> otherwise.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public bool IsUserOrDivisionNameUniqueInNetwork(string name, int id, int networkId)
        {
            return !repository.SuchUserNameOrDivisionNameExists(name, id, networkId);
        }

        /// <summary>
        /// Checks whether network is exists in database or not.
        /// </summary>
        /// <param name="name">Network name.</param>
        /// <returns>True if network with given name is exists, false otherwise.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public bool NetworkWithSameNameExists(string name)
        {
            return repository.NetworkWithSameNameExists(name);
        }

        /// <summary>
        /// Proposes params of new network object.
        /// </summary>
        /// <param name="templateIds">Ids of templates that are using together.</param>
        /// <returns>Template params.</returns>
        [WebMethodPermission(AccessOperationType.Read)]
        public Dto.ProposedNetworkNodeParamsDto ProposeNetworkNodeParams(IList<int> templateIds)
        {
            // The templates are reordered to follow the order of the requested ids. The
            // LastOrDefault calls below then let the section from the last listed template win.
            var templates = repository.GetEntitiesByIdList<TemplateContainer>(templateIds)
                .OrderBy(x => templateIds.IndexOf(x.Id)).ToList();

            var entities = templates.Select(x => x.GetTemplate()).SelectMany(x => x.Sections);

            var result = new Dto.ProposedNetworkNodeParamsDto();

            // Only the last Name section across all templates is used.
            var nameSection = entities.LastOrDefault(x => x.SectionType == TemplateSectionType.Name);
            if (nameSection != null)
            {
                var maskSection = (NameSection)nameSection;

                // The proposed number is one more than the highest number already used with this
                // prefix and postfix. For example, with prefix "Node-", no postfix and a maximum
                // of 7, the proposal is "Node-8".
                var maxNumber = repository.GetMaxNumberForNetworkNodeNameMask(
                    maskSection.MaskPrefix, maskSection.MaskPostfix);

                result.Name = string.Format(
                    "{0}{1}{2}",
                    maskSection.MaskPrefix,
                    maxNumber + 1,
                    maskSection.MaskPostfix);
            }

            // Coordinator sections with no CoordinatorId are skipped, so the last section that
            // actually names a coordinator wins.
            var coordinatorSection = entities.LastOrDefault(x => x.SectionType == TemplateSectionType.Coordinator && ((CoordinatorSection)x).CoordinatorId != null);
            if (coordinatorSection != null)
            {
                var section = (CoordinatorSection)coordinatorSection;
                // SingleOrDefault leaves Coordinator null if that id no longer resolves, and
                // throws if more than one DTO is returned for it.
                result.Coordinator =
                    (Dto.CoordinatorDto)repository.GetSimpleCoordinatorDtoByIdList(new[] { section.CoordinatorId.Value }).SingleOrDefault();
            }

            return result;
        }

        /// <summary>
        /// Converts the collection of entity objects to dto base, using method ConvertEntityObjectToDto of specified translator.
        /// </summary>
        /// <param name="entities">Collection of entity.</param>
        /// <param name="translator">Translator, which translates entity objects into Dto.</param>
        /// <param name="loadAggregates">Indicates whether aggregates should be loaded or not.</param>
        /// <returns>Collection of base dto objects.</returns>
        private static IEnumerable<Dto.BaseDto> ConvertEntitiesToDto(
            EntityKeyObject[] entities,
            IBaseTranslator2 translator,
            bool loadAggregates)
        {
            // The AppliedTaskTranslator is initialized only for batches of more than 50 entities,
            // so a batch of exactly 50 goes through the translator without this call.
            if (translator is AppliedTaskTranslator && entities.Length > 50)
            {
                ((AppliedTaskTranslator)translator).Initialize();
            }

            // The result keeps the same order as entities and has one element for each entity,
            // including any null the translator returns.
            Collection<Dto.BaseDto> resultCollection = new Collection<Dto.BaseDto>();

            foreach (var entityObject in entities)
            {
                Dto.BaseDto convertedToDto = translator.ConvertEntityObjectToDto((INccEntity2)entityObject, loadAggregates);
                resultCollection.Add(convertedToDto);
            }

            return resultCollection;
        }

        /// <summary>
        /// Checks coordinator usage.
        /// </summary>
        /// <param name="coordinatorId">Coordinator id.</param>
        /// <param name="result">Holds results of checking.</param>
        /// <param name="networksWithOwnGate">Networks with own gate.</param>
        private void CheckCoordinator(
            int coordinatorId,
            Dictionary<int, UsageCheckResult> result,
            Network[] networksWithOwnGate)
        {
            // An id that is not a coordinator adds no entry, which leaves room for the endpoint
            // check to add one.
            var coordinator = repository.GetById<Coordinator>(coordinatorId);
            if (coordinator == null)
            {
                return;
            }

            var usageResult = UsageCheckResult.None;

            var coordinatorOwnSettings = new[]
                                             {
                                                 coordinator.CoordinatorFirewallSettings, 
                                                 coordinator.WorkstationFirewallSettings
                                             }.Where(set => set != null);

            // The coordinator's own firewall settings are collected so they do not count as
            // outside usage.
            var ownSettings = coordinatorOwnSettings.Select(set => set.Id).ToList();

            var associatedSettings = repository.GetAssociatedFirewallSettings(coordinator)
                .Where(setting => !ownSettings.Contains(setting.Id));

            // Only settings that belong to something other than this coordinator set the firewall
            // flag.
            if (associatedSettings.Any())
            {
                usageResult |= UsageCheckResult.FirewallSettingsNode;
            }

            var workstations = repository.GetWorkstationsForIpAddressServer(coordinator);

            if (workstations.Any())
            {
                usageResult |= UsageCheckResult.ServerIpAddress;
            }

            // The filtering in the caller guarantees that OwnGateCoordinator is not null here.
            bool usedAsOwnGateway = networksWithOwnGate.Any(n => n.OwnGateCoordinator.Id == coordinatorId);

            if (usedAsOwnGateway)
            {
                usageResult |= UsageCheckResult.GateCoordinator;
            }

            // An entry is added even when no usage is found. Callers therefore see None for a
            // coordinator that is free to remove.
            result.Add(coordinatorId, usageResult);
        }

        /// <summary>
        /// Checks endpoint usage.
        /// </summary>
        /// <param name="coordinatorId">Coordinator id.</param>
        /// <param name="result">Holds results of checking.</param>
        private void CheckCoordinatorEndpoint(
            int coordinatorId,
            Dictionary<int, UsageCheckResult> result)
        {
            // The same id is looked up as an endpoint. An id that is not an endpoint adds nothing.
            var endpoint = repository.GetById<Endpoint>(coordinatorId);
            if (endpoint == null)
            {
                return;
            }

            var usageResult = UsageCheckResult.None;

            // The endpoint's own firewall settings are excluded, so FirewallSettings must be set
            // on every endpoint that is checked.
            var associatedSettings = repository.GetAssociatedFirewallSettings(endpoint)
                .Where(setting => setting.Id != endpoint.FirewallSettings.Id);

            if (associatedSettings.Any())
            {
                usageResult |= UsageCheckResult.FirewallSettingsNode;
            }

            result.Add(coordinatorId, usageResult);
        }

        /// <summary>
        /// Converts list of entityKeyObjects into list of base dto.
        /// </summary>
        /// <param name="entities">Collection of entities.</param>
        /// <param name="loadAggregates">Indicates whether to load aggregates or not.</param>
        /// <returns>List of Dto objects.</returns>
        private IEnumerable<Dto.BaseDto> ConvertEntitiesToDto(IEnumerable<EntityKeyObject> entities, bool loadAggregates)
        {
            var resultCollection = new List<Dto.BaseDto>();
            foreach (var entityObject in entities)
            {
                IBaseTranslator2 translator;
                // Translators are cached per runtime type and resolved by that type's simple name.
                // Entities of different types in one call each get a matching translator, and
                // later calls reuse it.
                if (!this.cachedTranslator.TryGetValue(entityObject.GetType(), out translator))
                {
                    translator = ServiceLocator.Current.Resolve<IBaseTranslator2>(entityObject.GetType().Name);
                    // Cached translators stay alive until Dispose, which disposes every one of
                    // them.
                    this.cachedTranslator.Add(entityObject.GetType(), translator);
                }

                Dto.BaseDto convertedToDto = translator.ConvertEntityObjectToDto((INccEntity2)entityObject, loadAggregates);
                resultCollection.Add(convertedToDto);
            }

            return resultCollection;
        }

        /// <summary>
        /// Gets an identifier for the source of the participant.
        /// </summary>
        /// <param name="participant">The participant.</param>
        /// <returns>An identifier, can be used as link from user interface.</returns>
        private string GetParticipantIdentifier(Participant participant)
        {
            // A stored identifier string takes precedence, so the type, network and id are never
            // looked at in that case.
            if (participant.SourceIdentifierString != null)
            {
                return participant.SourceIdentifierString;
            }

            // Enum.Parse throws if ObjectType holds a name that DomainModel does not define. Only
            // a null or empty value maps to None.
            var objectType = string.IsNullOrEmpty(participant.ObjectType)
                                 ? DomainModel.None
                                 : (DomainModel)Enum.Parse(typeof(DomainModel), participant.ObjectType);

            // A missing SourceIdentifier is treated as 0.
            var id = participant.SourceIdentifier ?? 0;

            if (participant.NetworkNumber != null)
            {
                // If id is a 32-bit int, this keeps only its low 16 bits and carries bit 15 into
                // the sign. For example, 0x00030005 becomes 5, while 0x0001FFFF becomes -1. The
                // trimming happens only when the participant has a network number, and that number
                // is then passed alongside the trimmed id.
                id = id << 16 >> 16;
            }

            // Applied tasks use the untrimmed SourceIdentifier, not the id adjusted above. Every
            // other type, including None, is built from the network number (0 when absent) and the
            // possibly trimmed id.
            return objectType != DomainModel.AppliedTask ? 
                JournalHelper.GetIdentifier(participant.NetworkNumber ?? 0, id) : 
                JournalHelper.GetAppliedTaskIdentifier(participant.SourceIdentifier ?? 0);
        }
    }
}
