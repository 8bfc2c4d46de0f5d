/*
 * Routes UI-level calls to six service clients: a caching data client for queries and checks, a
 * modification client for writes, a server-state client, a network-interaction client, a
 * file-transfer client and an authentication client. Initialize must run first, because it creates
 * every client from the user name and registers a shared event provider in the Unity container.
 * The create, delete, modify, link and unlink methods inspect the runtime types of the DTOs they
 * receive and pick a specialised request for each case. When no case matches, they fall back to a
 * batch request or a generic per-object modification request. Most write methods return the
 * request's RequestId, which is the id CancelOperation takes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Client;
using Lantevan.WinNcc.Common.Client;
using Lantevan.WinNcc.Communication.Client;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.Contracts.License;
using Lantevan.WinNcc.Contracts.QueryObject;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Contracts.Settings;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.EventHandling.Client;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.ModelContracts;
using Unity;
using Unity.Resolution;

namespace Lantevan.WinNcc.Models.Facade
{
    /// <summary>
    /// Serves both IClientService and ISettingsManager from one set of client fields. Apart from
    /// SessionId and CreateFirewallSettings, every member dereferences a field that stays null
    /// until Initialize is called, so calling one earlier throws NullReferenceException.
    /// </summary>
    public class ClientFacade : IClientService, ISettingsManager
    {
        /// <summary>
        /// Created in Initialize. Handles password changes, creating and deleting system users, the
        /// current-user check and logout.
        /// </summary>
        private IAuthenficationService authenficationService;
        /// <summary>
        /// Typed as the interface, but Initialize always assigns a ClientCache, and ClearCache
        /// depends on that when it casts the field back. Nearly all read and check calls go through
        /// this field.
        /// </summary>
        private IDataService client;
        /// <summary>
        /// Carries bulk content: license checks and updates, export and license files, envelope
        /// record content, the network structure report, software update uploads and incoming
        /// imports.
        /// </summary>
        private IFileTransferService fileTransferClient;
        /// <summary>
        /// Handles exchange with trusted networks: exports, imports and their verification, DPI
        /// sending and software update distribution.
        /// </summary>
        private INetworkInteractionService interactionClient;

        /// <summary>
        /// Held as the concrete type because the facade uses several entry points on it: Execute,
        /// ModifyData, ApplyTemplateToNodes, CheckExistenceOfOwnNetwork and
        /// UpdateAppliedtaskRegistrations.
        /// </summary>
        private ModificationClient modificationClient;
        /// <summary>
        /// Covers server status, cancelling long operations, and blocking or unblocking the server
        /// around data conversion.
        /// </summary>
        private IServerStateService serverStateClient;

        /// <summary>
        /// Set only in Initialize. ChangePassword sends it as the login and GetCurrentUser uses it
        /// as the filter, so both act on the user the facade was initialised for.
        /// </summary>
        public string CurrentUserName { get; private set; }

        /// <summary>
        /// Reads SessionInfo.Current on every access instead of caching it, so it always reflects
        /// the current session. EnableServerBlockForConvertation and NotifyAboutConvertationStarted
        /// pass it to the server.
        /// </summary>
        public Guid SessionId
        {
            get { return SessionInfo.Current.SessionId; }
        }

        /// <summary>
        /// Passes the caller's request through unchanged. The caller already holds its RequestId,
        /// so nothing is returned.
        /// </summary>
        public void ApplyTemplateToNodes(TemplateApplyingRequest request)
        {
            modificationClient.ApplyTemplateToNodes(request);
        }

        /// <summary>
        /// Sent through the generic Execute path. Any result comes back from the server
        /// asynchronously, not from this call.
        /// </summary>
        public void CalculateChangesInImport(CalculateChangesInImportRequest request)
        {
            modificationClient.Execute(request);
        }

        /// <summary>
        /// Отменяет выполняющуюся долговременную операцию
        /// </summary>
        /// <param name="requestId"></param>
        public void CancelOperation(Guid requestId)
        {
            // The id is wrapped in a CancelRequest. Ids returned by the create, modify, delete and
            // link methods of this class are RequestIds, so callers can pass them here.
            serverStateClient.CancelOperation(new CancelRequest(requestId));
        }

        /// <summary>
        /// Меняет пароль для текущего пользователя
        /// </summary>
        /// <param name="oldPassword"></param>
        /// <param name="newPassword"></param>
        /// <returns></returns>
        public bool ChangePassword(byte[] oldPassword, byte[] newPassword)
        {
            // The login is taken from CurrentUserName and not from a parameter, so this call can
            // only change the password of the user the facade was initialised for. Both passwords
            // are passed on as the byte arrays the caller supplied.
            var request = new SystemUserRequest
                          {
                              Login = CurrentUserName,
                              OldPassword = oldPassword,
                              NewPassword = newPassword
                          };

            // Returns the authentication client's boolean result directly; this method adds no
            // checks of its own.
            return authenficationService.ChangePassword(request);
        }

        public void CheckConflicts(CheckConflictsRequest request)
        {
            // Uses the same generic Execute path as CalculateChangesInImport.
            modificationClient.Execute(request);
        }

        /// <summary>
        /// Проверяет, используются ли выбранные координаторы в трафике, назначениях ключей или каналах отсутствия прохождения ключей
        /// </summary>
        public IDictionary<int, UsageCheckResult> CheckCoordinatorsOnRemoving(IEnumerable<int> coordinatorIds)
        {
            // Wraps the ids in a usage-check request. The resulting dictionary comes straight from
            // the data client.
            return client.CheckCoordinatorsOnRemoving(new CheckCoordinatorAndEndpointUsagesRequest(coordinatorIds));
        }

        /// <summary>
        /// Проверяет существует ли СВОЯ сеть
        /// </summary>
        public void CheckExistenceOfOwnNetwork()
        {
            // Routed through the modification client rather than the data client, even though it
            // is a check.
            modificationClient.CheckExistenceOfOwnNetwork();
        }

        /// <summary>
        /// Проверяет лицензию
        /// </summary>
        public LicenseInfoAfterCheck CheckLicense(LicenseContent licenseContent)
        {
            // Sent to the file-transfer client because license content travels as file data.
            return fileTransferClient.CheckLicense(licenseContent);
        }

        /// <summary>
        /// Проверяет ограничения лицензии для данной сети
        /// </summary>
        /// <param name="domainModel"></param>
        /// <param name="networkId"></param>
        /// <returns></returns>
        public bool CheckLicenseConstraints(DomainModel domainModel, int networkId)
        {
            // Passes the domain type and network id through to the data client unchanged.
            return client.CheckLicenseConstraints(domainModel, networkId);
        }

        /// <summary>
        /// Проверяет не просрочены ли параметры NetLogon в доверенных сетях
        /// </summary>
        public string CheckLicenseObjectsExpiration()
        {
            // Returns the data client's string unchanged.
            return client.CheckLicenseObjectsExpiration();
        }

        /// <summary>
        /// The request parameter is optional. When it is omitted, null is forwarded as it is.
        /// </summary>
        public ServerStatusDto CheckServerStatus(BaseRequest request = null)
        {
            // Goes to the server-state client rather than the data client.
            return serverStateClient.CheckServerStatus(request);
        }
        /// <summary>
        /// Очищает кэш объектов на клиенте.
        /// </summary>
        public void ClearCache()
        {
            ((ClientCache) client).Initialize();
        }

        /// <summary>
        /// Uses ModifyData rather than Execute, the same path as the group-link methods and
        /// CreateDictionaries.
        /// </summary>
        public void ClearLastProcessedImport(ClearLastProcessedImportRequest request)
        {
            modificationClient.ModifyData(request);
        }

        /// <summary>
        /// Снимает сервер с блокировки (сброс блокировки администратором)
        /// </summary>
        public void ClearServerBlockForConvertation()
        {
            // Takes no session id, whereas EnableServerBlockForConvertation passes one when
            // setting the block.
            serverStateClient.ClearServerBlockForConvertation();
        }

        /// <summary>
        /// Another write that goes through ModifyData.
        /// </summary>
        public void CreateDictionaries(CreateDictionariesRequest request)
        {
            modificationClient.ModifyData(request);
        }

        /// <summary>       
        /// Запрашивает у сервера формирование экспорта для доверенной сети
        /// </summary>
        /// <param name="request"></param>
        /// <param name="operationType"></param>
        public Guid CreateExportForNetwork(NetworkExportRequest request, ExportOperationType operationType = ExportOperationType.Create | ExportOperationType.SendViaMftp)
        {
            // The default operationType combines Create and SendViaMftp, so unless the caller
            // narrows it the export is both built and sent. The network numbers are logged as a
            // comma-separated list before the call.
            WinNccLogger.WriteMethodParameters(
                string.Format("NetworkNumbers={0}", request.NetworkNumbers.ToCommaSeparatedString()),
                "ServerInteraction");
            // Hands over both the request and the operation flags to the interaction client.
            interactionClient.ProcessExportForNetwork(request, operationType);
            // Returns the id the caller's request already carries, so the caller can track or
            // cancel the operation.
            return request.RequestId;
        }

        /// <summary>
        /// Builds settings locally through the factory, without contacting the server.
        /// </summary>
        public BaseFirewallSettings CreateFirewallSettings(FirewallType firewallType, NodeType nodeType)
        {
            // Note the argument order: the factory takes the node type first, the reverse of this
            // method's parameters.
            return FirewallSettingsFactory.Create(nodeType, firewallType);
        }

        /// <summary>
        /// Запрашивает у сервера формирование файла начального экспорта
        /// </summary>
        public void CreateInitialExportForNetwork(InitialNetworkExportRequest request)
        {
            // Logs the network number, description and name. The description and name are wrapped
            // in quotes so that empty values stay visible in the log.
            WinNccLogger.WriteMethodParameters(
                string.Format("NetworkNumber='{0}',Description='{1}',Name='{2}'", request.NetworkNumber,
                    request.NetworkDescription, request.NetworkName),
                "ServerInteraction");

            // Nothing is returned; unlike CreateExportForNetwork, this method does not hand back a
            // request id.
            interactionClient.ProcessInitialExportForNetwork(request);
        }

        /// <summary>
        /// Создает межсерверные каналы (Интеркреддены)
        /// </summary>
        /// <param name="linkFrom"></param>
        /// <param name="linkTo"></param>
        public Guid CreateInterserverChannels(CoordinatorDto linkFrom, List<CoordinatorDto> linkTo)
        {
            // Builds one request from the source coordinator and the list of target coordinators.
            var request = new CreateInterserverChannelRequest(linkFrom, linkTo);
            // The whole request object is logged before it is executed.
            WinNccLogger.WriteMethodParameters(request,
                "ServerInteraction");

            modificationClient.Execute(request);

            // Returning the RequestId lets the caller cancel or track the channel creation.
            return request.RequestId;
        }

        /// <summary>
        /// Создает направленную связывающую группы и узлы между ними
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="nodeIds"></param>
        public Guid CreateLinkBetweenNetworkGroupsAndNodes(int groupId, IEnumerable<int> nodeIds)
        {
            // This overload puts one group on the left side and several nodes on the right, with
            // the trailing flag true. The overload below reverses the sides and passes false.
            // Apart from which side holds the single id, that flag is the only difference between
            // the two requests.
            var request = new CreateLinkBetweenNetworkGroupsAndNodesRequest(new[] {groupId}, nodeIds, true);
            // Group-to-node links go through ModifyData, not Execute.
            modificationClient.ModifyData(request);
            return request.RequestId;
        }

        /// <summary>
        /// Создает ненаправленную связывающую группы и узлы между ними
        /// </summary>
        /// <param name="groupIds"></param>
        /// <param name="nodeId"></param>
        public Guid CreateLinkBetweenNetworkGroupsAndNodes(IEnumerable<int> groupIds, int nodeId)
        {
            // One node, several groups, flag false. This mirrors the overload above.
            var request = new CreateLinkBetweenNetworkGroupsAndNodesRequest(groupIds, new[] {nodeId}, false);
            modificationClient.ModifyData(request);
            return request.RequestId;
        }

        public Guid CreateLinksBetweenNetworkGroups(int groupFrom, IEnumerable<int> groupsTo)
        {
            // The group-to-group request takes the source group and its targets as they are; no
            // flag is involved.
            var request = new CreateLinkBetweenNetworkGroupsRequest(groupFrom, groupsTo);
            modificationClient.ModifyData(request);
            return request.RequestId;
        }

        /// <summary>
        /// Создает связи (назначения, входы/выходы, назначения ключей, трафик, каналы отсутствия прохождения ключей) 
        /// на основании выбранного шаблона.
        /// </summary>        
        public void CreateLinksFromTemplate(LinksByTemplateUserRequest request)
        {
            // Here the request is executed first and logged afterwards, so if Execute throws, no
            // log line is written.
            modificationClient.Execute(request);
            WinNccLogger.WriteMethodParameters(request,
                "ServerInteraction");
        }

        public void CreateNetworkStructureReport()
        {
            // Only asks for the report to be generated. GetNetworkStructureReport fetches it later
            // through the file-transfer client.
            client.CreateNetworkStructureReport();
        }

        /// <summary>
        /// Создает объекты
        /// </summary>
        /// <param name="objects"></param>
        public Guid CreateObjects<T>(List<T> objects) where T : BaseDto
        {
            // ActionParameter.None makes the batch route available, provided the list holds no
            // NetworkNodeDto.
            return CreateObjects(objects, ActionParameter.None);
        }

        /// <summary>
        /// Создает объекты
        /// </summary>
        public Guid CreateObjects<T>(List<T> objects, ActionParameter parameters) where T : BaseDto
        {
            // Every DTO is marked Add in place, on the caller's own objects, before the empty
            // check runs. An empty list passes through this line harmlessly and then throws on the
            // next check.
            objects.ForEach(x => x.ActionType = ActionType.Add);

            // An empty list is rejected with an ArgumentException, before any request is built.
            if (!objects.Any())
            {
                throw new ArgumentException("Empty object list");
            }

            // The route is chosen by the first element only, and the whole list is then cast to
            // AppliedTaskRegistrationDto.
            if (objects[0] is AppliedTaskRegistrationDto)
            {
                var request = new CreateAppliedTaskRegistrationRequest(objects.Cast<AppliedTaskRegistrationDto>());
                modificationClient.Execute(request);
                return request.RequestId;
            }

            // This route is taken when every DomainType is Workstation. OfType keeps only
            // WorkstationDto instances. HasFlag means ApplyDefaultTemplate still counts when it is
            // combined with other flags. Example: two WorkstationDto items with None take this
            // route, not the batch route, because this check comes first.
            if (objects.All(x => x.DomainType == DomainModel.Workstation))
            {
                var request = new CreateWorkstationRequest(objects.OfType<WorkstationDto>().ToList(),
                    parameters.HasFlag(ActionParameter.ApplyDefaultTemplate));
                modificationClient.Execute(request);
                return request.RequestId;
            }

            //по умолчанию используется batch запрос
            if ((parameters == ActionParameter.None) &&
                !objects.Any(x => x is NetworkNodeDto))
            {
                // Batch route: parameters must be exactly None and the list must hold no
                // NetworkNodeDto. Example: a single NetworkNodeDto with None skips this route and
                // falls through to the per-object request below. The list is copied into a
                // List<BaseDto> because the batch request is not generic.
                var request = new CreateObjectRequest(new List<BaseDto>(objects));
                modificationClient.Execute(request);
                return request.RequestId;
            }

            // Fallback: one ObjectModificationQuery per DTO, each carrying the same parameters.
            // The request is passed to the logger before the loop fills it.
            var modificationRequest = new ObjectModificationRequest();
            WinNccLogger.WriteMethodParameters(modificationRequest,
                "ServerInteraction");
            foreach (var obj in objects)
            {
                modificationRequest.Add(new ObjectModificationQuery
                                        {
                                            Dto = obj,
                                            Parameters = parameters
                                        });
            }

            // The fallback goes through ModifyData, while the specialised routes use Execute.
            modificationClient.ModifyData(modificationRequest);
            return modificationRequest.RequestId;
        }

        /// <summary>
        /// Создает объекты с шаблонами
        /// </summary>
        public Guid CreateObjectsWithTemplates<T>(List<T> objects, List<int> templates, ActionParameter parameters)
            where T : BaseDto
        {
            // Unlike CreateObjects, there is no empty check here. For an empty list, All returns
            // true, so the empty list takes the workstation route below.
            objects.ForEach(x => x.ActionType = ActionType.Add);

            if (objects.All(x => x.DomainType == DomainModel.Workstation))
            {
                // The template ids travel on the workstation request itself, next to the
                // default-template flag.
                var request = new CreateWorkstationRequest(objects.OfType<WorkstationDto>().ToList(),
                    parameters.HasFlag(ActionParameter.ApplyDefaultTemplate))
                {
                    TemplateIds = templates
                };
                modificationClient.Execute(request);
                return request.RequestId;
            }

            // Every query added below shares the same templates list object and the same
            // parameters.
            var modificationRequest = new CreateWithTemplatesRequest();
            WinNccLogger.WriteMethodParameters(modificationRequest,
                "ServerInteraction");
            foreach (var obj in objects)
            {
                // Each DTO becomes its own query, so every object carries the full template list.
                modificationRequest.Add(new ObjectModificationQueryWithTemplates
                                        {
                                            Dto = obj,
                                            Parameters = parameters,
                                            Templates = templates
                                        });
            }

            modificationClient.ModifyData(modificationRequest);
            return modificationRequest.RequestId;
        }

        /// <summary>
        /// Создает нового пользователя системы с указанными логином и паролем
        /// </summary>
        /// <param name="userLogin"></param>
        /// <param name="password"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        public Guid CreateSystemUser(string userLogin, byte[] password, string description = null)
        {
            // Description is optional; when it is omitted, null is sent. There is no OldPassword
            // because the user is new.
            var request = new SystemUserRequest
                          {
                              Login = userLogin,
                              NewPassword = password,
                              Description = description
                          };

            // The service result is not checked. The caller gets only the request id.
            authenficationService.CreateSystemUser(request);
            return request.RequestId;
        }


        /// <summary>
        /// Удалаяет сегмент сети DNS
        /// </summary>
        public void DeleteDnsSegment(IEnumerable<int> segmentsIds)
        {
            // The segment ids go into one request, and no request id is returned.
            var request = new DeleteDnsSegmentRequest(segmentsIds);
            modificationClient.Execute(request);
        }

        /// <summary>
        /// Удаляет направленную связь между группой и узлами сети
        /// </summary>       
        public Guid DeleteLinkBetweenNetworkGroupAndNodes(int groupId, IEnumerable<int> nodeIds,
            bool deleteLinksBetweenNodes)
        {
            // Directed form: one group, several nodes, trailing flag true. deleteLinksBetweenNodes
            // is passed through unchanged.
            var request = new DeleteLinkBetweenNetworkGroupsAndNodesRequest(new[] {groupId}, nodeIds,
                deleteLinksBetweenNodes, true);
            modificationClient.ModifyData(request);
            return request.RequestId;
        }

        /// <summary>
        /// удаляет ненаправленную связь между группой и узлами сети
        /// </summary>
        public Guid DeleteLinkBetweenNetworkGroupAndNodes(IEnumerable<int> groupIds, int nodeId,
            bool deleteLinksBetweenNodes)
        {
            // Undirected form: several groups, one node, trailing flag false, mirroring the
            // overload above.
            var request = new DeleteLinkBetweenNetworkGroupsAndNodesRequest(groupIds, new[] {nodeId},
                deleteLinksBetweenNodes, false);
            modificationClient.ModifyData(request);
            return request.RequestId;
        }

        public Guid DeleteLinksBetweenNetworkGroups(int groupFrom, IEnumerable<int> groupsTo, bool deleteLinksBetweenNodes)
        {
            // The deleteLinksBetweenNodes flag is passed through as given.
            var request = new DeleteLinkBetweenNetworkGroupsRequest(groupFrom, groupsTo, deleteLinksBetweenNodes);
            modificationClient.ModifyData(request);
            return request.RequestId;
        }

        public Guid DeleteNetworkGroup(IEnumerable<int> groupIds, bool deleteLinks)
        {
            // Group deletion uses Execute, whereas the link-deletion methods above use ModifyData.
            var request = new DeleteNetworkGroupRequest(groupIds, deleteLinks);
            modificationClient.Execute(request);
            return request.RequestId;
        }

        public Guid DeleteNodesFromGroup(int groupId, IEnumerable<int> nodeIds, bool deleteLinks)
        {
            // Same shape as the directed link methods: a single group wrapped in an array, and the
            // flag true.
            var request = new DeleteNodeFromGroupRequest(new[] {groupId}, nodeIds, deleteLinks, true);
            modificationClient.Execute(request);
            return request.RequestId;
        }

        public Guid DeleteNodesFromGroup(IEnumerable<int> groupIds, int nodeId, bool deleteLinks)
        {
            // The reverse shape: a single node wrapped in an array, and the flag false.
            var request = new DeleteNodeFromGroupRequest(groupIds, new[] {nodeId}, deleteLinks, false);
            modificationClient.Execute(request);
            return request.RequestId;
        }

        /// <summary>
        /// Удаляет объекты
        /// </summary>
        public Guid DeleteObjects<T>(List<T> objects) where T : BaseDto
        {
            // Delegates with None, which makes the batch route available when the list holds no
            // NetworkNodeDto.
            return DeleteObjects(objects, ActionParameter.None);
        }

        /// <summary>
        /// Удаляет объекты
        /// </summary>
        public Guid DeleteObjects<T>(List<T> objects, ActionParameter parameters) where T : BaseDto
        {
            // The empty check runs before anything else, and no ActionType is set up front. Only
            // the batch route and the fallback route mark objects as Delete.
            if (!objects.Any())
            {
                throw new ArgumentException("Empty object list");
            }

            // DeleteNetworkNodeOnUser becomes true only when parameters equals that flag exactly,
            // not through HasFlag. Example: that flag combined with any other flag yields false.
            if (objects.All(i => i is UserDto))
            {
                // This route leaves each user's ActionType untouched.
                var request = new RemoveUserRequest
                              {
                                  Users = objects.OfType<UserDto>().ToList(),
                                  DeleteNetworkNodeOnUser = parameters == ActionParameter.DeleteNetworkNodeOnUser
                              };

                modificationClient.Execute(request);
                return request.RequestId;
            }

            // Division registrations use the same exact-equality test on DeleteNetworkNodeOnUser
            // as the user route.
            if (objects.All(x => x is UserDivisionRegistrationDto))
            {
                var request = new RemoveUserFromDivisionRequest(objects.Cast<UserDivisionRegistrationDto>(),
                    parameters == ActionParameter.DeleteNetworkNodeOnUser);

                modificationClient.Execute(request);
                return request.RequestId;
            }

            // Software updates ignore parameters entirely.
            if (objects.All(x => x is SoftwareUpdateDto))
            {
                var request = new DeleteSoftwareUpdateRequest(objects.Cast<SoftwareUpdateDto>().ToList());
                modificationClient.Execute(request);
                return request.RequestId;
            }

            //по умолчанию используется batch запрос
            if ((parameters == ActionParameter.None) &&
                !objects.Any(x => x is NetworkNodeDto))
            {
                // Batch route: parameters must be None and the list must hold no NetworkNodeDto.
                // Objects are marked Delete in place just before the request is built.
                objects.ForEach(x => x.ActionType = ActionType.Delete);
                var request = new DeleteObjectRequest(new List<BaseDto>(objects));
                modificationClient.Execute(request);
                return request.RequestId;
            }

            // Fallback for node DTOs or non-None parameters: one query per object.
            var modificationRequest = new ObjectModificationRequest();
            WinNccLogger.WriteMethodParameters(modificationRequest,
                "ServerInteraction");
            foreach (var obj in objects)
            {
                // Each object is marked Delete as it is added to the request.
                obj.ActionType = ActionType.Delete;
                modificationRequest.Add(new ObjectModificationQuery
                                        {
                                            Dto = obj,
                                            Parameters = parameters
                                        });
            }

            modificationClient.ModifyData(modificationRequest);
            return modificationRequest.RequestId;
        }

        /// <summary>
        /// Удаляет системных пользователей с соответствующими логинами
        /// </summary>
        /// <param name="logins"></param>
        /// <returns></returns>
        public Guid DeleteSystemUsers(IEnumerable<string> logins)
        {
            // Logins are added in the order given; duplicates are not filtered out here.
            var request = new BatchRequest<string>();
            request.AddRange(logins);

            // The service result is ignored, and the request id is returned instead.
            authenficationService.DeleteSystemUser(request);

            return request.RequestId;
        }

        /// <summary>
        /// Запрашивает модификацию сети
        /// </summary>
        public void DeployInitialNetwork(InitialNetworkDeploymentRequest request)
        {
            // Logs the request's ToString form rather than the request object itself.
            WinNccLogger.WriteMethodParameters(request.ToString(), "ServerInteraction");
            modificationClient.Execute(request);
        }

        /// <summary>
        /// Блокирует сервер для конвертирования
        /// </summary>
        /// <param name="blockMessage"></param>
        /// <param name="requestId"></param>
        /// <param name="timeOut"></param>
        public bool EnableServerBlockForConvertation(string blockMessage, Guid requestId, int timeOut = 5000)
        {
            // Sends the current SessionId and a fixed true alongside the caller's message and id.
            // The timeOut default of 5000 is passed on unchanged.
            return serverStateClient.EnableServerBlockForConvertation(blockMessage, SessionId, requestId, true, timeOut);
        }

        /// <summary>
        /// Проверить наличие текущего пользователя системы и добавить при необходимости
        /// </summary>
        public bool EnsureCurrentUserExists()
        {
            // Forwards to the authentication client, which decides whether the user needs to be
            // added.
            return authenficationService.EnsureCurrentUserExists();
        }

        public bool ExistsNodesForKeysAndDirectoriesSending()
        {
            // Plain forward to the data client.
            return client.ExistsNodesForKeysAndDirectoriesSending();
        }

        /// <summary>
        /// Возвращает отфильтрованные по имени сетевые узлы со страницы
        /// </summary>
        /// <param name="idsOfNodes"></param>
        /// <param name="nameFilter"></param>
        public IEnumerable<int> FilterNetworkNodesByName(IEnumerable<int> idsOfNodes, string nameFilter)
        {
            // The node ids and the name filter are passed through; the data client does the
            // filtering.
            return client.FilterNetworkNodesByName(idsOfNodes, nameFilter);
        }

        public AppliedTaskRegistrationStatisticsDto GetAppliedTaskRegistrationStatistics(int networkId, int nodeId)
        {
            return client.GetAppliedTaskRegistrationStatistics(networkId, nodeId);
        }

        /// <summary>
        /// Возвращает применённые задачи подходящие под условия
        /// </summary>
        public IEnumerable<AppliedTaskDto> GetAppliedTasksCompatibleWith(TemplateNodeType templateNodeType,
            IEnumerable<int> appliedTaskIds, bool saveData)
        {
            return client.GetAppliedTasksCompatibleWith(templateNodeType, appliedTaskIds, saveData);
        }

        public IEnumerable<EventParticipantDto> GetAuditJournalParticipants(int actionRecordId)
        {
            return client.GetAuditJournalParticipants(actionRecordId);
        }

        public IEnumerable<AuditJournalDto> GetAuditJournals()
        {
            return client.GetAuditJournals();
        }

        /// <summary>
        /// Возвращает ограничения лицензии
        /// </summary>
        public LicenseDto GetAvailableLicenseConstraints(int? networkNumber)
        {
            // A null network number is passed through as null.
            return client.GetAvailableLicenseConstraints(networkNumber);
        }

        public IEnumerable<AppliedTaskDto> GetAvailableRolesToReplace(int appliedTaskId)
        {
            return client.GetAvailableRolesToReplace(appliedTaskId);
        }

        public IEnumerable<ImportOperationDto> GetChangesInImport(int trustedNetworkNumber, LoadType loadType)
        {
            // Import changes come from the interaction client, not the data client.
            return interactionClient.GetChangesInImport(trustedNetworkNumber, loadType);
        }

        public IEnumerable<ConflictDto> GetConflicts()
        {
            return client.GetConflicts();
        }

        public int GetCoordinatorAndEnpointCount(int networkId)
        {
            return client.GetCoordinatorAndEnpointCount(networkId);
        }

        public IEnumerable<CoordinatorDto> GetCoordinatorsLinkedWithNodesInOtherNetwork(int firstNetworkId, int secondNetworkId)
        {
            return client.GetCoordinatorsLinkedWithNodesInOtherNetwork(firstNetworkId, secondNetworkId);
        }

        public SystemUserDto GetCurrentUser()
        {
            // Queries SystemUser objects whose Login filter equals CurrentUserName.
            var query = new QueryObject(DomainModel.SystemUser, false, false);
            query.Filters["Login"] = CurrentUserName;

            // GetEntityObjectsByQuery never returns null, so FirstOrDefault always has a sequence
            // to work on. It yields null when no user matched, or when none of the results is a
            // SystemUserDto.
            return GetEntityObjectsByQuery(query).OfType<SystemUserDto>().FirstOrDefault();
        }

        public string GetDatabaseInstanceName()
        {
            return client.GetDatabaseInstanceName();
        }

        /// <summary>
        /// Возвращает класс объекта по умолчанию для конкретного типа приложения/типа узла 
        /// </summary>
        /// <param name="objectType"></param>
        public string GetDefaultName(DomainModel objectType)
        {
            return client.GetDefaultName(objectType);
        }

        public IEnumerable<DivisionDto> GetDivisionsLinkedUsersInOtherNetwork(int firstNetworkId, int secondNetworkId)
        {
            return client.GetDivisionsLinkedUsersInOtherNetwork(firstNetworkId, secondNetworkId);
        }

        public int GetDnsSegmentsCount()
        {
            return client.GetDnsSegmentsCount();
        }

        public IEnumerable<DnsWinsServerDto> GetDnsServers(string nameFilter, IEnumerable<int> networkIds, IEnumerable<int> dnsWinsAddressIds)
        {
            return client.GetDnsServers(nameFilter, networkIds, dnsWinsAddressIds);
        }

        /// <summary>
        /// Получить объекты по запросу QueryObject
        /// </summary>
        /// <param name="query"></param>
        public IEnumerable<BaseDto> GetEntityObjectsByQuery(QueryObject query)
        {
            // A null result from the data client is replaced by an empty sequence, so callers can
            // enumerate the result without a null check.
            return client.GetEntityObjectsByQuery(new RetrieveRequest(query)) ?? Enumerable.Empty<BaseDto>();
        }

        public IEnumerable<EnvelopeJournalDto> GetEnvelopeJournals()
        {
            return client.GetEnvelopeJournals();
        }

        /// <summary>
        /// Получить запись об отправке(объект/файл и т.д.) конверта
        /// </summary>
        /// <returns></returns>
        public IEnumerable<FileStreamData> GetEnvelopeRecordContent(string envelopeTransportName)
        {
            // The result list starts empty and is returned empty when the transport name is not
            // found.
            var list = new List<FileStreamData>();
            // Resolves the transport name to a record id first, because contents are listed by
            // record id.
            var envelopeRecordId = client.GetEnvelopeRecordIdByTransportName(envelopeTransportName);
            // An id of 0 is treated as "no record", and no content requests are made.
            if(envelopeRecordId != 0)
            {
                // Gets the content ids that belong to the record.
                var recordContents = client.GetEnvelopeRecordContents(envelopeRecordId);
                foreach(var id in recordContents)
                {
                    // One file-transfer call per content id, in order. Example: three content ids
                    // produce three requests and a list of three FileStreamData entries.
                    list.Add(fileTransferClient.GetEnvelopeRecordContent(new EnvelopeRecordContentRequest { EnvelopeRecordContentId = id }));
                }
            }
            // The list holds every piece of content fully fetched before it is returned.
            return list;
        }

        public IEnumerable<NetworkNodeDto> GetExportedNodes(int trustedNetworkId)
        {
            return client.GetExportedNodes(trustedNetworkId);
        }

        public IEnumerable<int> GetExportedObjectsCountForNetwork(int networkId)
        {
            return client.GetExportedObjectsCountForNetwork(networkId);
        }

        public IEnumerable<UserDto> GetExportedUsers(int trustedNetworkId)
        {
            return client.GetExportedUsers(trustedNetworkId);
        }

        public FileStreamData GetExportFile(int networkNumber)
        {
            // The number is wrapped in a NetworkRequest before it is sent to the file-transfer
            // client.
            return fileTransferClient.GetExportFile(new NetworkRequest { NetworkNumber = networkNumber });
        }

        /// <summary>
        /// Возвращает общую лицензию сервера
        /// </summary>
        public LicenseDto GetGeneralLicense()
        {
            // Fetches every License object through the same kind of query GetEntityObjectsByQuery
            // builds.
            var query = new QueryObject(DomainModel.License, false, false);
            var request = new RetrieveRequest(query);

            // Calls the data client directly, so the null-to-empty fallback of
            // GetEntityObjectsByQuery does not apply here. The general license is the first one
            // whose NetworkId has no value. Example: licenses with NetworkId 4, null and 7 yield
            // the second one.
            return client.GetEntityObjectsByQuery(request).OfType<LicenseDto>().FirstOrDefault(item => !item.NetworkId.HasValue);
        }

        /// <summary>
        /// Получает группы в которых есть две указанные машины
        /// </summary>
        /// <param name="node1Id"></param>
        /// <param name="node2Id"></param>
        public IEnumerable<NetworkGroupDto> GetGroupsWhichLinkNetworkNodes(int node1Id, int node2Id)
        {
            return client.GetGroupsWhichLinkNetworkNodes(node1Id, node2Id);
        }

        public DateTime GetInstallationDate()
        {
            return client.GetInstallationDate();
        }

        public JournalDataDto GetJournalData(JournalRequest request)
        {
            return client.GetJournalData(request);
        }

        public LicenseInfoAfterCheck GetLicenseConstraints(LicenseContent licenseContent)
        {
            return fileTransferClient.GetLicenseConstraints(licenseContent);
        }

        public FileStreamDataCollection GetLicenseFile(NetworkRequest request)
        {
            return fileTransferClient.GetLicenseFile(request);
        }

        public LicensePoolDto GetLicensePool()
        {
            return client.GetLicensePool();
        }

        public LicenseValidationInfo GetLicenseValidationInfo()
        {
            return client.GetLicenseValidationInfo();
        }

        public T GetLocalCopy<T>(T model) where T : BaseDto
        {
            // Only the model's DomainType and Id are read; the model itself is not changed.
            var query = new QueryObject(model.DomainType, false, false);
            query.Filters["Id"] = model.Id;

            // Returns null when no object matches that Id. The first match is cast to T.
            return (T)GetEntityObjectsByQuery(query).FirstOrDefault();
        }

        public IEnumerable<NetworkDto> GetNetworkByOwnGatewayCoordinator(int ownGatewayCoordinatorId)
        {
            return client.GetNetworkByOwnGatewayCoordinator(ownGatewayCoordinatorId);
        }

        public IEnumerable<NetworkGroupDto> GetNetworkGroupsForKeysAndDirectoriesSending(bool filterGroups, string nameFilter)
        {
            return client.GetNetworkGroupsForKeysAndDirectoriesSending(filterGroups, nameFilter);
        }

        public IEnumerable<NetworkGroupDto> GetNetworkGroupsForSoftwareUpdate(SoftwareUpdateType softwareUpdateType)
        {
            return client.GetNetworkGroupsForSoftwareUpdate(softwareUpdateType);
        }

        public IEnumerable<int> GetNetworkNodeIdsForCreateDictionaries()
        {
            return client.GetNetworkNodeIdsForCreateDictionaries();
        }

        public IEnumerable<NetworkNodeDto> GetNetworkNodesAffectedByDnsSegmentChange(DnsSegmentDto segment)
        {
            return client.GetNetworkNodesAffectedByDnsSegmentChange(segment);
        }

        /// <summary>
        /// Возвращает узлы сети для формирования списка управляемых узлов менеджера политик
        /// </summary>
        public IEnumerable<int> GetNetworkNodesForPolicyManagerManagedNetworkNodesList()
        {
            return client.GetNetworkNodesForPolicyManagerManagedNetworkNodesList();
        }

        public IEnumerable<NetworkNodeDto> GetNetworkNodesForSoftwareUpdate(SoftwareUpdateType softwareUpdateType)
        {
            return client.GetNetworkNodesForSoftwareUpdate(softwareUpdateType);
        }

        public IEnumerable<int> GetNetworkNodesIdByTaskId(int taskId)
        {
            // Logs the task id before forwarding it to the data client's GetNetworkNodesByTaskId.
            WinNccLogger.WriteMethodParameters(string.Format("TaskId={0}", taskId),
                "ServerInteraction");

            return client.GetNetworkNodesByTaskId(taskId);
        }

        public IEnumerable<NetworkNodesLinkDto> GetNetworkNodesLinksByFilter(int networNodeId, IEnumerable<int> networkIds,
            string nameFilter, int pageNumber, int pageSize)
        {
            // The paging and filter arguments go to the data client unchanged; no paging happens
            // here.
            return client.GetNetworkNodesLinksByFilter(networNodeId, networkIds, nameFilter, pageNumber, pageSize);
        }

        /// <summary>
        /// Возвращает узлы, на которых не зарегистрирован выбранный пользователь
        /// </summary>
        /// <param name="userIds"></param>
        /// <param name="networkNodeIds"></param>
        /// <returns></returns>
        public IEnumerable<int> GetNetworkNodesWithoutRegisteredUsers(IEnumerable<int> userIds,
            IEnumerable<int> networkNodeIds)
        {
            return client.GetNetworkNodesWithoutRegisteredUsers(userIds, networkNodeIds);
        }

        /// <summary>
        /// Возвращет номера всех узлов, на которых зарегистрированы какие-либо пользователи (кроме локальных admin и guest)
        /// </summary>
        /// <returns></returns>
        public IEnumerable<NetworkNodeDto> GetNetworkNodesWithRegistredUsers()
        {
            return client.GetNetworkNodesWithRegistredUsers();
        }

        /// <summary>
        /// Возвращает количество объектов для указанной сети
        /// </summary>
        public NetworkStatisticsDto GetNetworkStatistics(int networkId)
        {
            return client.GetNetworkStatistics(networkId);
        }

        public FileStreamData GetNetworkStructureReport()
        {
            return fileTransferClient.GetNetworkStructureReport();
        }

        public IEnumerable<NetworkNodeDto> GetNodesRegisteredInAppliedTask(int appliedTaskId, string nodeName, int pageNumber, int pageSize)
        {
            return client.GetNodesRegisteredInAppliedTask(appliedTaskId, nodeName, pageNumber, pageSize);
        }

        public List<NetworkNodeDto> GetNodesUsesDnsSegments(List<int> segmentIds)
        {
            return client.GetNodesUsesDnsSegments(segmentIds);
        }

        /// <summary>
        /// Возвращает пользователей не зарегистированных в подразделениях и не связанных с выбранным с пользователем, из указанных сетей, по указанному фильтру 
        /// с учётом личных сетевых узлов
        /// </summary>
        public IEnumerable<UserDto> GetNotLinkedUsersByFilter(int userId, IEnumerable<int> networkIds,
            string nameFilter, int pageNumber, int pageSize)
        {
            return client.GetNotLinkedUsersByFilter(userId, networkIds, nameFilter, pageNumber, pageSize);
        }

        public IEnumerable<BaseDto> GetNotRegisteredTasksByNode(int networkNodeId)
        {
            WinNccLogger.WriteMethodParameters(string.Format(" NetworkNode={0}", networkNodeId),
                "ServerInteraction");

            return client.GetNotRegisteredTasksByNode(networkNodeId);

        }

        /// <summary>
        /// Выполнить запрос количества объектов
        /// </summary>
        public int GetObjectsCountByQuery(QueryObject query)
        {
            // Wraps the query in a RetrieveRequest, the same wrapping GetEntityObjectsByQuery
            // uses.
            return client.GetObjectsCountByQuery(new RetrieveRequest(query));
        }

        /// <summary>
        /// Возвращает лицензию собствееной сети
        /// </summary>
        public LicenseDto GetOwnLicense()
        {
            return client.GetOwnLicense();
        }

        /// <summary>
        /// Возвращает собственную сеть. Если собственнной сети нет - сообщает об ошибке доменным исключением (NCC3.5.3 REQ_PC_198)
        /// </summary>
        public NetworkDto GetOwnNetwork()
        {
            // Any exception from the data client, including the domain exception raised when there
            // is no own network, is logged here and then rethrown.
            try
            {
                return client.GetOwnNetwork();
            }
            catch (Exception exc)
            {
                WinNccLogger.WriteError(exc, "ServerInteraction");
                // A bare throw rethrows the original exception with its stack trace intact.
                throw;
            }
        }

        /// <summary>
        /// Возвращает доступные параметры лицензии для собственной сети
        /// </summary>
        public LicenseDto GetOwnNetworkAvailableLicenseValues()
        {
            return client.GetOwnNetworkAvailableLicenseValues();
        }

        /// <summary>
        /// Возвращает записи о применении заданий в собственной сети
        /// </summary>
        public LicenseDto GetOwnNetworkUsedLicenseValues()
        {
            return client.GetOwnNetworkUsedLicenseValues();
        }

        public IEnumerable<NetworkNodeDto> GetSimpleNetworkNodeDtoByIds(IEnumerable<int> networkNodeIds)
        {
            return client.GetSimpleNetworkNodeDtoByIds(networkNodeIds);
        }



        /// <summary>
        /// Возвращает упрощенный информации о пользователе по его Id
        /// </summary>
        /// <param name="userIds">Id Пользователя</param>
        /// <returns></returns>
        public IEnumerable<UserDto> GetSimpleUserDtoByIds(IEnumerable<int> userIds)
        {
            return client.GetSimpleUserDtoByIds(userIds);
        }


        /// <summary>
        /// Возвращает обновления ПО без передачи контента (файла обновления ПО)
        /// </summary>
        public IEnumerable<SoftwareUpdateDto> GetSoftwareUpdatesWithoutContent()
        {
            return client.GetSoftwareUpdatesWithoutContent();
        }

        public IEnumerable<NamedDto> GetTemplatesAffectedByDnsSegmentChange(DnsSegmentDto segment)
        {
            return client.GetTemplatesAffectedByDnsSegmentChange(segment);
        }

        public List<TemplateContainerDto> GetTemplatesUsesDnsSegments(List<int> segmentIds)
        {
            return client.GetTemplatesUsesDnsSegments(segmentIds);
        }

        /// <summary>
        /// В отличии от обычного запроса количества объектов, валидирует модификации, которые ещё только выполняются
        /// </summary>
        public int GetUncommittedObjectsCountByQuery(QueryObject query)
        {
            return client.GetUncommittedObjectsCountByQuery(new RetrieveRequest(query));
        }

        /// <summary>
        /// Возвращает пользователей связанных с выбранным с пользователем, из указанных сетей, по указанному фильтру
        /// </summary>
        public IEnumerable<UserUserLinkDto> GetUserLinksByFilter(int userId, IEnumerable<int> networkIds,
            string nameFilter, int pageNumber, int pageSize)
        {
            return client.GetUserLinksByFilter(userId, networkIds, nameFilter, pageNumber, pageSize);
        }

        public IEnumerable<UserDto> GetUsersLinkedWithDivisionsInOtherNetwork(int firstNetworkId, int secondNetworkId)
        {
            return client.GetUsersLinkedWithDivisionsInOtherNetwork(firstNetworkId, secondNetworkId);
        }

        /// <summary>
        /// Возвращает пользователей связанных с выбранным с пользователем, из указанных сетей
        /// </summary>
        public IEnumerable<UserUserLinkDto> GetUsersLinkedWithUserInOtherNetwork(int userId, int trustedNetworkId)
        {
            return client.GetUsersLinkedWithUserInOtherNetwork(userId, trustedNetworkId);
        }

        /// <summary>
        /// Возвращает пользователей, зарегистрированных в выбранном подразделении
        /// </summary>
        public IEnumerable<UserDivisionRegistrationDto> GetUsersRegisteredInDivision(int? divisionId, int? userId,
            string divisionName, string userName, int pageNumber, int pageSize)
        {
            // Every filter is optional: null ids and strings are passed through as given, together
            // with the page arguments.
            return client.GetUsersRegisteredInDivision(divisionId, userId, divisionName, userName, pageNumber, pageSize);
        }

        /// <summary>
        /// Возвращает пользователей зарегистрированных на выбранных сетевых узлах
        /// </summary>
        /// <param name="networkNodeIds"></param>
        /// <returns></returns>
        public IEnumerable<UserDto> GetUsersRegistredOnNetworkNodes(IEnumerable<int> networkNodeIds)
        {
            return client.GetUsersRegistredOnNetworkNodes(networkNodeIds);
        }

        public IEnumerable<DnsWinsServerDto> GetWinsServers(string nameFilter, IEnumerable<int> networkIds, IEnumerable<int> dnsWinsAddressIds)
        {
            return client.GetWinsServers(nameFilter, networkIds, dnsWinsAddressIds);
        }

        public IEnumerable<WorkstationDto> GetWorkstationsLinkedWithNodesInOtherNetwork(int firstNetworkId, int secondNetworkId)
        {
            return client.GetWorkstationsLinkedWithNodesInOtherNetwork(firstNetworkId, secondNetworkId);
        }


        /// <summary>
        /// True, если сетевой узел не зарегистрирован ни на одном из доверенных узлов, в том числе в комрневом каталоге
        /// </summary>
        public bool HasNoUserLinksWithAnyOfTrustedNodes(int networkNodeId, IEnumerable<int> trustedNetworkNodeIds)
        {
            return client.HasNoUserLinksWithAnyOfTrustedNodes(networkNodeId, trustedNetworkNodeIds);
        }

        /// <summary>
        /// Инициализирует клиентский уровень
        /// </summary>
        public void Initialize(string userName)
        {
            // The event source is resolved from the shared ModelsFactory container and handed to
            // the cache.
            var eventSource = ModelsFactory.Container.Resolve<IEventSource>();
            // The cache is created first because it becomes the event source for the provider
            // built at the end of this method.
            client = new ClientCache(eventSource, userName);

            // Each client is built with the same user name. Calling Initialize again replaces
            // every client with a new one.
            serverStateClient = new ServerStateClient(userName);
            modificationClient = new ModificationClient(userName);
            interactionClient = new NetworkInteractionClient(userName);
            fileTransferClient = new FileTransferClient(userName);
            authenficationService = new AuthenficationClient(userName);
            // Set after all the clients exist, so ChangePassword and GetCurrentUser use the same
            // name the clients were built with.
            CurrentUserName = userName;

            // The DependencyOverride puts the new ClientCache in place of the container's
            // IEventSource when SpecificEventProvider is built.
            var specificEventProvider = ModelsFactory.Container.Resolve<SpecificEventProvider>(
                new DependencyOverride(typeof(IEventSource), client));

            // The same provider instance is registered under two interfaces, so subscribers and
            // publishers resolved from the container share one object.
            ModelsFactory.Container.RegisterInstance<ISpecificEventProvider>(specificEventProvider);
            ModelsFactory.Container.RegisterInstance<IEventPublisher>(specificEventProvider);
        }

        public bool IsDnsZoneIntersectsWithZoneInOtherSegments(int selfSegmentId, string zoneName)
        {
            return client.IsDnsZoneIntersectsWithZoneInOtherSegments(selfSegmentId, zoneName);
        }

        public bool IsNodeOrNetworkGroupNameUniqueInNetwork(string name, int id, int networkId)
        {
            return client.IsNodeOrNetworkGroupNameUniqueInNetwork(name, id, networkId);
        }

        public bool IsUserAliasUniqueInNetwork(int aliasId, string aliasName)
        {
            return client.IsUserAliasUniqueInNetwork(aliasId, aliasName);
        }

        public bool IsUserOrDivisionNameUniqueInNetwork(string name, int id, int networkId)
        {
            return client.IsUserOrDivisionNameUniqueInNetwork(name, id, networkId);
        }

        /// <summary>
        /// Создает ассоциацию ТОЛЬКО для узлов или пользователей
        /// </summary>
        public Guid LinkObjects(BaseDto linkFrom, IEnumerable<NetworkObjectDto> linkTo)
        {
            return LinkObjects(linkFrom, linkTo, ActionParameter.None);
        }

        /// <summary>
        /// Создает ассоциацию ТОЛЬКО для узлов или пользователей
        /// </summary>
        public Guid LinkObjects(BaseDto linkFrom, IEnumerable<NetworkObjectDto> linkTo,
            ActionParameter parameters)
        {
            // An empty target list is rejected. linkTo is enumerated several times below (Any,
            // All, Cast, OfType), so a lazy sequence is evaluated each time.
            if (!linkTo.Any())
            {
                throw new ArgumentException("Argument exception.");
            }

            // The routes are tested in order and the first match wins. Example: a node linked to a
            // mix of nodes and users matches none of the typed routes and ends in the generic
            // association request.
            if ((linkFrom is NetworkNodeDto) &&
                (linkTo.All(node => node is NetworkNodeDto)))
            {
                var request = new CreateLinkBetweenNetworkNodesRequest((NetworkNodeDto) linkFrom,
                    linkTo.Cast<NetworkNodeDto>().ToList());
                modificationClient.Execute(request);
                return request.RequestId;
            }

            // Linking a network to users or nodes means adding those objects to that network's
            // export.
            if ((linkFrom is NetworkDto) &&
                (linkTo.All(x => (x is UserDto) || (x is NetworkNodeDto))))
            {
                var request = new AddNetworkObjectsToExportRequest((NetworkDto) linkFrom, linkTo.ToList());

                modificationClient.Execute(request);
                return request.RequestId;
            }

            // Node-to-users registration passes false. The user-to-nodes route below passes true,
            // which records which side was the source.
            if ((linkFrom is NetworkNodeDto) &&
                (linkTo.All(x => x is UserDto)))
            {
                // The single source node is wrapped in its own list so the request always takes
                // two lists.
                var request = new RegisterUserOnNetworkNodeRequest(new List<UserDto>(linkTo.OfType<UserDto>()),
                    new List<NetworkNodeDto>
                    {
                        (NetworkNodeDto) linkFrom
                    }, false);

                modificationClient.Execute(request);
                return request.RequestId;
            }

            // The reverse direction: one user, several nodes, flag true.
            if ((linkFrom is UserDto) &&
                (linkTo.All(x => x is NetworkNodeDto)))
            {
                var request = new RegisterUserOnNetworkNodeRequest(new List<UserDto>
                {
                    (UserDto) linkFrom
                }, new List<NetworkNodeDto>(linkTo.OfType<NetworkNodeDto>()), true);

                modificationClient.Execute(request);
                return request.RequestId;
            }

            // User to divisions passes true. The division-to-users route below passes false, with
            // the lists swapped.
            if ((linkFrom is UserDto) && (linkTo.All(i => i is DivisionDto)))
            {
                var request = new LinkUserWithDivisionRequest(new[] { (UserDto)linkFrom }, linkTo.OfType<DivisionDto>(), true);
                modificationClient.Execute(request);
                return request.RequestId;
            }

            // The division side becomes a one-element array.
            if ((linkFrom is DivisionDto) && (linkTo.All(i => i is UserDto)))
            {
                var request = new LinkUserWithDivisionRequest(linkTo.OfType<UserDto>(), new[] {(DivisionDto) linkFrom}, false);
                modificationClient.Execute(request);
                return request.RequestId;
            }

            // LinkNetworkNodes is tested with exact equality, so a combined flag value does not
            // set it.
            if ((linkFrom is UserDto) && (linkTo.All(i => i is UserDto)))
            {
                var request = new LinkUserWithUserRequest((UserDto) linkFrom, linkTo.OfType<UserDto>(),
                    parameters == ActionParameter.LinkNetworkNodes);
                modificationClient.Execute(request);
                return request.RequestId;
            }

            // Node-to-group links delegate to RegisterNetworkGroupsInNode, passing only the ids.
            if ((linkFrom is NetworkNodeDto) && (linkTo.All(link => link is NetworkGroupDto)))
            {
                return RegisterNetworkGroupsInNode(linkTo.Select(link => link.Id), linkFrom.Id);
            }

            // Generic fallback for any other pairing: one association query of type Add, carrying
            // the caller's parameters.
            var modificationRequest = new AssociationModificationRequest();
            WinNccLogger.WriteMethodParameters(modificationRequest,
                "ServerInteraction");
            // The query is built with its source and action first; the targets are added after it
            // joins the request.
            var query = new AssociationModificationQuery
                        {
                            Source = linkFrom,
                            ActionType = ActionType.Add,
                            Parameters = parameters
                        };
            // ModifyData, not Execute, sends the generic association request.
            modificationRequest.Add(query);
            query.Targets.AddRange(linkTo);

            modificationClient.ModifyData(modificationRequest);
            return modificationRequest.RequestId;
        }

        /// <summary>
        /// Загружает глобальные настройки с указанным типом из базы
        /// </summary>
        /// <param name="settingsType"></param>
        /// <returns></returns>
        public SettingsSection LoadSettings(SettingsType settingsType)
        {
            // Settings are read through the data client by type.
            var result = client.GetGlobalSettings(settingsType);

            // The section is initialised before it is returned. A null result from the client
            // throws NullReferenceException here.
            result.Initialize();

            return result;
        }

        /// <summary>
        /// Выполняет выход из системы для текущего пользователя
        /// </summary>
        public void Logout()
        {
            // The request is sent empty. No login is set, unlike ChangePassword.
            var request = new SystemUserRequest();
            authenficationService.Logout(request);
        }

        /// <summary>
        /// Редактирует свойства объектов
        /// </summary>
        public Guid ModifyObjects<T>(List<T> objects) where T : BaseDto
        {
            return ModifyObjects(objects, ActionParameter.None);
        }

        /// <summary>
        /// Редактирует свойства объектов
        /// </summary>
        public Guid ModifyObjects<T>(List<T> objects, ActionParameter parameters) where T : BaseDto
        {
            // There is no empty check. For an empty list, All returns true, this route is taken,
            // and First throws InvalidOperationException. The request carries a single user, the
            // first in the list.
            if (objects.All(i => i is UserDto))
            {
                var request = new ModifyUserRequest
                {
                    User = objects.OfType<UserDto>().First(),
                    RenameWorkstation = parameters == ActionParameter.RenameWorkstationToMatchUser
                };
                // Only that user is marked Modify.
                request.User.ActionType = ActionType.Modify;
                modificationClient.Execute(request);
                return request.RequestId;
            }

            // Node DTOs are all marked Modify. RenameUser uses HasFlag here, whereas the user
            // route above uses exact equality for its flag.
            if (objects.All(x => x is NetworkNodeDto))
            {
                objects.ForEach(x => x.ActionType = ActionType.Modify);
                var request = new ModifyNetworkNodeRequest(objects)
                {
                    RenameUser = parameters.HasFlag(ActionParameter.RenameUserToMatchNetworkNode)
                };
                modificationClient.Execute(request);
                return request.RequestId;
            }

            // DNS segments are marked Modify and go in one request.
            if (objects.All(x => x is DnsSegmentDto))
            {
                objects.ForEach(x => x.ActionType = ActionType.Modify);
                var request = new ModifyDnsSegmentRequest(objects);
                modificationClient.Execute(request);
                return request.RequestId;
            }

            //по умолчанию используется batch запрос
            if (parameters == ActionParameter.None)
            {
                // Batch route for None. Unlike Create and Delete, there is no NetworkNodeDto test
                // here, because a list made only of nodes was already handled above. A mixed list
                // that includes nodes with None lands here.
                objects.ForEach(x => x.ActionType = ActionType.Modify);
                var request = new ModifyObjectRequest(objects);
                modificationClient.Execute(request);
                return request.RequestId;
            }

            // Fallback for non-None parameters: one query per object, each with the same
            // parameters.
            var modificationRequest = new ObjectModificationRequest();
            WinNccLogger.WriteMethodParameters(modificationRequest,
                "ServerInteraction");
            foreach (var obj in objects)
            {
                // Each object is marked Modify as it is queued.
                obj.ActionType = ActionType.Modify;
                modificationRequest.Add(new ObjectModificationQuery
                {
                    Dto = obj,
                    Parameters = parameters
                });
            }

            modificationClient.ModifyData(modificationRequest);
            return modificationRequest.RequestId;
        }

        /// <summary>
        /// Проверяет наличие в текущем регионе сети с таким именем
        /// </summary>
        public bool NetworkWithSameNameExists(string name)
        {
            return client.NetworkWithSameNameExists(name);
        }

        /// <summary>
        /// Снимает блокировку сервера перед конвертированием
        /// </summary>
        public void NotifyAboutConvertationCompleted()
        {
            serverStateClient.NotifyAboutConvertationCompleted();
        }

        /// <summary>
        /// Извещает сервер о том, что началась конвертация данных после применения конверта регионов
        /// </summary>
        public void NotifyAboutConvertationStarted()
        {
            // The current session id tells the server which session started the conversion.
            serverStateClient.NotifyAboutConvertationStarted(SessionId);
        }

        /// <summary>
        /// Обрабатывает уведомление о том, что файл с экспортом сохранен
        /// </summary>
        public void NotifyExportSaved(int networkNumber)
        {
            interactionClient.NotifyExportSaved(networkNumber);
        }

        /// <summary>
        /// Возвращает признак того, что не обработанные выгрузки существуют
        /// </summary>
        /// <param name="networkIds"></param>
        public bool NotProcessedImportExists(IEnumerable<int> networkIds)
        {
            // The ids are materialised into a list before they are sent.
            return interactionClient.NotProcessedImportExists(networkIds.ToList());
        }

        public void ProcessImport(ProcessImportRequest request)
        {
            interactionClient.ProcessImport(request);
        }

        /// <summary>
        /// Загружает в текущий регион файл с начальным экспортом сети
        /// </summary>
        public void ProcessInitialImport(ProcessInitialImportRequest request)
        {
            WinNccLogger.WriteMethodParameters(string.Format("NetworkNumber ={0}", request.NetworkNumber),
                "ServerInteraction");
            interactionClient.ProcessInitialImport(request);
        }

        /// <summary>
        /// Запрашивает создание обновления ПО
        /// </summary>
        public void ProcessSoftwareUpdate(SoftwareUpdateFileContainer loadSoftwareUpdateRequest)
        {
            fileTransferClient.ProcessSoftwareUpdate(loadSoftwareUpdateRequest);
        }

        public ProposedNetworkNodeParamsDto ProposeNetworkNodeParams(IList<int> templateIds)
        {
            return client.ProposeNetworkNodeParams(templateIds);
        }

        public Guid RegisterNetworkGroupsInNode(IEnumerable<int> groupIds, int nodeId)
        {
            // Used by LinkObjects for node-to-group links. The node becomes a one-element array
            // and the flag is false.
            var request = new RegisterNodeInNetworkGroupRequest(groupIds, new[] {nodeId}, false);
            modificationClient.ModifyData(request);
            return request.RequestId;
        }

        /// <summary>
        /// Создает ассоциации ТОЛЬКО для узлов сети и сетевых групп
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="nodeIds"></param>
        public Guid RegisterNodesInNetworkGroup(int groupId, IEnumerable<int> nodeIds)
        {
            // One group wrapped in an array, several nodes, flag true, mirroring the method above.
            var request = new RegisterNodeInNetworkGroupRequest(new[] {groupId}, nodeIds, true);
            modificationClient.ModifyData(request);
            return request.RequestId;
        }

        public void RejectIncomingImport(ImportDto import)
        {
            // Only the import's Id is sent.
            var request = new ImportRejectionRequest(import.Id);
            modificationClient.Execute(request);
        }

        /// <summary>
        /// Удаляет межсерверные каналы (Интеркреддены)
        /// </summary>
        /// <param name="linkFrom"></param>
        /// <param name="linkTo"></param>
        public Guid RemoveInterserverChannels(CoordinatorDto linkFrom, List<CoordinatorDto> linkTo)
        {
            // The request is built from the source coordinator and its targets, as in
            // CreateInterserverChannels.
            var request = new RemoveInterserverChannelRequest(linkFrom, linkTo);
            // The log line reads linkFrom.Id and linkTo.Count, so a null argument throws here
            // before anything is sent.
            WinNccLogger.WriteMethodParameters(
                string.Format(
                    "ClientFacade.RemoveInterserverChannels request:Request Id={0},object id={1},linked objects count={2}",
                    request.RequestId, linkFrom.Id, linkTo.Count),
                "ServerInteraction");

            modificationClient.Execute(request);

            return request.RequestId;
        }

        public Guid RemoveLinks(BaseDto linkFrom, IEnumerable<NetworkObjectDto> linkTo)
        {
            // Mirrors LinkObjects for deletion, but has no parameters overload and no
            // node-to-group route. A node with only groups therefore falls through to the generic
            // Delete association.
            if (!linkTo.Any())
            {
                throw new ArgumentException("Argument exception.");
            }

            // The routes are checked in the same order as in LinkObjects, and the first match
            // wins.
            if ((linkFrom is NetworkNodeDto) &&
                (linkTo.All(node => node is NetworkNodeDto)))
            {
                var request = new RemoveLinkBetweenNetworkNodesRequest((NetworkNodeDto) linkFrom,
                    linkTo.Cast<NetworkNodeDto>().ToList());
                modificationClient.Execute(request);
                return request.RequestId;
            }

            // Removing users or nodes from a network takes them out of that network's export.
            if ((linkFrom is NetworkDto) &&
                (linkTo.All(x => (x is UserDto) || (x is NetworkNodeDto))))
            {
                var request = new DeleteNetworkObjectsFromExportRequest((NetworkDto) linkFrom, linkTo.ToList());
                modificationClient.Execute(request);
                return request.RequestId;
            }

            // Node-to-users passes false; user-to-nodes below passes true, matching the
            // registration requests in LinkObjects.
            if ((linkFrom is NetworkNodeDto) &&
                (linkTo.All(x => x is UserDto)))
            {
                var request = new RemoveUserFromNetworkNodeRequest(new List<UserDto>(linkTo.OfType<UserDto>()),
                    new List<NetworkNodeDto>
                    {
                        (NetworkNodeDto) linkFrom
                    }, false);

                modificationClient.Execute(request);
                return request.RequestId;
            }

            if ((linkFrom is UserDto) &&
                (linkTo.All(x => x is NetworkNodeDto)))
            {
                var request = new RemoveUserFromNetworkNodeRequest(new List<UserDto>
                {
                    (UserDto) linkFrom
                }, new List<NetworkNodeDto>(linkTo.OfType<NetworkNodeDto>()), true);

                modificationClient.Execute(request);
                return request.RequestId;
            }

            // User-to-divisions passes true and division-to-users passes false, as in LinkObjects.
            if ((linkFrom is UserDto) && (linkTo.All(x => x is DivisionDto)))
            {
                var request = new RemoveLinkBetweenUserAndDivisionRequest(new List<UserDto> {(UserDto) linkFrom},
                    linkTo.Cast<DivisionDto>().ToList(), true);

                modificationClient.Execute(request);
                return request.RequestId;
            }

            if ((linkFrom is DivisionDto) && (linkTo.All(x => x is UserDto)))
            {
                var request = new RemoveLinkBetweenUserAndDivisionRequest(linkTo.Cast<UserDto>().ToList(),
                    new List<DivisionDto>
                    {
                        (DivisionDto) linkFrom
                    }, false);

                modificationClient.Execute(request);
                return request.RequestId;
            }

            // User-to-user unlinking takes no flags, unlike the link side, which reads
            // LinkNetworkNodes.
            if ((linkFrom is UserDto) && (linkTo.All(x => x is UserDto)))
            {
                var request = new RemoveLinkBetweenUsersRequest((UserDto) linkFrom,
                    linkTo.Cast<UserDto>().ToList());

                modificationClient.Execute(request);
                return request.RequestId;
            }

            // Generic fallback: one Delete association query, with no Parameters set.
            var modificationRequest = new AssociationModificationRequest();
            WinNccLogger.WriteMethodParameters(modificationRequest,
                "ServerInteraction");
            var query = new AssociationModificationQuery
                        {
                            Source = linkFrom,
                            ActionType = ActionType.Delete
                        };
            modificationRequest.Add(query);
            query.Targets.AddRange(linkTo);

            modificationClient.ModifyData(modificationRequest);
            return modificationRequest.RequestId;
        }

        public void RemoveTrustedNetworks(IEnumerable<int> networkNumbers)
        {
            // A null collection of network numbers is tolerated. The request is then sent with no
            // queries in it.
            var request = new NetworkRemovalRequest();
            if (networkNumbers != null)
            {
                // One removal query per network number, in the order given.
                request.AddRange(networkNumbers.Select(i => new NetworkRemovalQuery(i)));
            }

            modificationClient.Execute(request);
        }

        /// <summary>
        /// Устанавливает глобальные настройки с указанным типом в базу
        /// </summary>
        /// <param name="section"></param>
        public void SaveSettings(SettingsSection section)
        {
            // The whole section is wrapped in one update request; nothing is returned.
            var request = new UpdateSettingsRequest(section);
            modificationClient.Execute(request);
        }

        public void SendDictionariesAndKeysToNetworkNodes(DictionaryRequest request)
        {
            modificationClient.Execute(request);
        }

        public SendDpiResponse SendDpi(SendDpiRequest request)
        {
            return interactionClient.SendDpi(request);
        }

        /// <summary>
        /// Создает обновление ПО на сервере
        /// </summary>
        public void SendSoftwareUpdates(SendSoftwareUpdateRequest request)
        {
            interactionClient.SendSoftwareUpdates(request);
        }
        /// <summary>
        /// Обновляет данные регстрации применения заданий на узле
        /// </summary>
        public Guid UpdateAppliedTaskRegistrations(List<AppliedTaskRegistrationDto> appliedTaskRegistrationDtos)
        {
            // Every registration is marked Modify in place before the request is built.
            appliedTaskRegistrationDtos.ForEach(x => x.ActionType = ActionType.Modify);
            var request = new ReplaceAppliedTaskRegistrationRequest(appliedTaskRegistrationDtos);
            // Uses a dedicated entry point on the modification client instead of Execute.
            modificationClient.UpdateAppliedtaskRegistrations(request);
            return request.RequestId;
        }

        public LicenseUpdateResult UpdateLicense(LicenseContent licenseContent)
        {
            return fileTransferClient.UpdateLicense(licenseContent);
        }

        /// <summary>
        /// Обновляет значения параметров лицензии
        /// </summary>
        public Guid UpdateLicenseConstraints(IEnumerable<LicenseDto> licenses)
        {
            // All licenses go into one request, in the order given.
            var request = new UpdateLicenseConstraintsRequest();
            request.AddRange(licenses);

            modificationClient.Execute(request);
            return request.RequestId;
        }

        public void UploadNetworkImport(NetworkInteractionData message)
        {
            // The upload is handed to the file-transfer client's ReceiveImport.
            fileTransferClient.ReceiveImport(message);
        }

        public IEnumerable<ImportErrorDescription> VerifyImport(int trustedNetworkNumber, LoadType loadType)
        {
            return interactionClient.VerifyImport(trustedNetworkNumber, loadType);
        }
    }
}
