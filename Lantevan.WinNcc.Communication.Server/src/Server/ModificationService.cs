using System;
using System.Collections.Generic;
using System.ServiceModel;

using Lantevan.WinNcc.Communication.Server;
using Lantevan.WinNcc.Communication.Server.Controllers;
using Lantevan.WinNcc.Communication.Server.Pipelines;
using Lantevan.WinNcc.Communication.Server.Properties;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.Contracts.QueryObject;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Server;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Workflow;

using Unity;

namespace Lantevan.WinNcc.Server
{
    /// <summary>
    /// WCF служба модификации данных: передает каждый запрос контроллеру, обрабатывающему запросы этого типа.
    /// </summary>
    [ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, ConfigurationName = "ModificationService",
        InstanceContextMode = InstanceContextMode.PerSession, MaxItemsInObjectGraph = int.MaxValue, UseSynchronizationContext = false)]
    [ServiceErrorBehavior]
    public class ModificationService : BaseService, IModificationService
    {
        #region Поля

        /// <summary>
        /// Контроллеры, обрабатывающие запросы, по типам запросов.
        /// </summary>
        private static readonly Dictionary<Type, Type> ControllerTypes = new Dictionary<Type, Type>
        {
            { typeof(CreateObjectRequest), typeof(CreateObjectController) },
            { typeof(CreateWithTemplatesRequest), typeof(CreateObjectWithTemplatesController) },
            { typeof(CreateWorkstationRequest), typeof(CreateWorkstationController) },
            { typeof(ModifyObjectRequest), typeof(ModifyObjectController<ModifyObjectRequest>) },
            { typeof(ModifyNetworkNodeRequest), typeof(NetworkNodeModificationController) },
            { typeof(ModifyDnsSegmentRequest), typeof(DnsSegmentModificationController) },
            { typeof(ModifyUserRequest), typeof(ModifyUserController) },
            { typeof(ObjectModificationRequest), typeof(ObjectModificationController) },
            { typeof(DeleteObjectRequest), typeof(DeleteObjectController) },
            { typeof(RemoveUserRequest), typeof(RemoveUserController) },
            { typeof(DeleteDnsSegmentRequest), typeof(DeleteDnsSegmentController) },
            { typeof(DeleteSoftwareUpdateRequest), typeof(SoftwareUpdateController) },
            { typeof(AssociationModificationRequest), typeof(AssociationModificationController) },
            { typeof(CreateLinkBetweenNetworkNodesRequest), typeof(CreateLinkBetweenNetworkNodesController) },
            { typeof(RemoveLinkBetweenNetworkNodesRequest), typeof(RemoveLinkBetweenNetworkNodesController) },
            { typeof(LinkUserWithUserRequest), typeof(LinkUserWithUserController) },
            { typeof(RemoveLinkBetweenUsersRequest), typeof(RemoveLinkBetweenUsersController) },
            { typeof(LinkUserWithDivisionRequest), typeof(LinkUserWithDivisionController) },
            { typeof(RemoveLinkBetweenUserAndDivisionRequest), typeof(RemoveLinkBetweenUserAndDivisionController) },
            { typeof(RemoveUserFromDivisionRequest), typeof(RemoveUserFromDivisionController) },
            { typeof(RegisterUserOnNetworkNodeRequest), typeof(RegisterUserOnNetworkNodeController) },
            { typeof(RemoveUserFromNetworkNodeRequest), typeof(RemoveUserFromNetworkNodeController) },
            { typeof(LinksByTemplateUserRequest), typeof(CreateLinksByTemplateUserController) },
            { typeof(CreateInterserverChannelRequest), typeof(CreateInterserverChannelController) },
            { typeof(RemoveInterserverChannelRequest), typeof(RemoveInterserverChanelController) },
            { typeof(CreateLinkBetweenNetworkGroupsRequest), typeof(CreateLinkBetweenNetworkGroupsController) },
            { typeof(DeleteLinkBetweenNetworkGroupsRequest), typeof(DeleteLinkBetweenNetworkGroupsController) },
            { typeof(CreateLinkBetweenNetworkGroupsAndNodesRequest), typeof(CreateLinkBetweenNetworkGroupsAndNodesController) },
            { typeof(DeleteLinkBetweenNetworkGroupsAndNodesRequest), typeof(DeleteLinkBetweenNetworkGroupsAndNodesController) },
            { typeof(DeleteNodeFromGroupRequest), typeof(DeleteNodeFromGroupController) },
            { typeof(RegisterNodeInNetworkGroupRequest), typeof(RegisterNodesInNetworkGroupsController) },
            { typeof(DeleteNetworkGroupRequest), typeof(DeleteNetworkGroupController) },
            { typeof(CreateAppliedTaskRegistrationRequest), typeof(CreateAppliedTaskRegistrationController) },
            { typeof(ReplaceAppliedTaskRegistrationRequest), typeof(ReplaceAppliedTaskRegistrationController) },
            { typeof(TemplateApplyingRequest), typeof(ApplyTemplateController) },
            { typeof(CreateDictionariesRequest), typeof(CreateDictionariesController) },
            { typeof(DictionaryRequest), typeof(SendDictionariesController) },
            { typeof(CheckConflictsRequest), typeof(CheckConflictsController) },
            { typeof(CalculateChangesInImportRequest), typeof(CalculateChangesInImportController) },
            { typeof(ImportRejectionRequest), typeof(RejectIncomingImportController) },
            { typeof(ClearLastProcessedImportRequest), typeof(ClearLastProcessedImportController) },
            { typeof(AddNetworkObjectsToExportRequest), typeof(AddNetworkObjectsToExportController) },
            { typeof(DeleteNetworkObjectsFromExportRequest), typeof(DeleteNetworkObjectsFromExportController) },
            { typeof(NetworkRemovalRequest), typeof(RemoveTrustedNetworkController) },
            { typeof(UpdateLicenseConstraintsRequest), typeof(UpdateLicenseConstraintsController) },
            { typeof(UpdateSettingsRequest), typeof(SetGlobalSettingsController) },
            { typeof(InitialNetworkDeploymentRequest), typeof(DeployInitialNetworkController) },
        };

        #endregion

        #region IModificationService Members

        /// <summary>
        /// Выполнить проверку существования собственной сети в БД
        /// и сообщить клиенту о ее завершении.
        /// </summary>
        public void CheckExistenceOfOwnNetwork()
        {
            // The notifier is bound to this session and a freshly made request id, because this
            // call carries no request of its own.
            var notifier = new OperationProgressNotifier(
                SingletonEventPublisher.Instance,
                ServiceLocator.Current.Resolve<IEventsCache>(),
                SessionId,
                Guid.NewGuid(),
                LongRunningOperationType.UpdateNccTask);
            // One step is announced as the total; the single completion below closes it.
            notifier.NotifyAboutOperationStarted(1);

            using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
            {
                var ownNetwork = repository.GetOwnNetwork();
                // Without an own network nothing is registered, and any value registered earlier
                // under "OwnNetworkNumber" stays as it was. The node cache is still refreshed and
                // completion is still reported.
                if (ownNetwork != null)
                {
                    // Registered by name so other code can resolve the number. A later
                    // registration under the same name replaces this one.
                    ServiceLocator.Current.RegisterInstance("OwnNetworkNumber", ownNetwork.Number);
                }
            }

            ServiceLocator.Current.Resolve<NccNodeCache>().Refresh();
            // If anything above throws, this line is not reached, so the client sees a start
            // notice with no completion.
            notifier.NotifyAboutOperationCompleted(true);
        }

        /// <summary>
        /// Выполнить операцию модификации данных, определяемую запросом.
        /// </summary>
        /// <param name="request">Запрос в систему.</param>
        public void Execute(BaseRequest request)
        {
            // SessionId is read once, so the error reply and the controller both get the same
            // value.
            var sessionId = SessionId;
            var controller = CreateController(request, serverStateService);
            // An unmapped request type is logged and answered with a generic client error. It is
            // not thrown, so the call returns normally.
            if (controller == null)
            {
                WinNccLogger.WriteError(string.Format("Нет контроллера для запроса {0}", request.GetType()), "NetworkManagement");
                SingletonEventPublisher.SendErrorMessageToClient(sessionId, request.RequestId, Resources.ImpossibleProcessTheRequest, MessageType.Error);
                return;
            }

            controller.Execute(sessionId, request);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Получить тип контроллера, обрабатывающего запросы указанного типа.
        /// </summary>
        /// <param name="requestType">Тип запроса.</param>
        /// <returns>Тип контроллера; null, если запросы этого типа не обрабатываются.</returns>
        public static Type GetControllerType(Type requestType)
        {
            Type controllerType;
            // The lookup uses the exact runtime type. A request subclass that is not listed gets
            // null even when its base type is listed.
            return ControllerTypes.TryGetValue(requestType, out controllerType) ? controllerType : null;
        }

        /// <summary>
        /// Создать контроллер, обрабатывающий запрос, вместе с поведениями, в которые он обернут.
        /// </summary>
        /// <param name="request">Запрос.</param>
        /// <param name="stateService">Сервис состояния сервера.</param>
        /// <returns>Контроллер; null, если запросы этого типа не обрабатываются.</returns>
        public static Controller CreateController(BaseRequest request, IServerStateService stateService)
        {
            // The request must not be null, because GetType is called on it directly.
            var controllerType = GetControllerType(request.GetType());
            if (controllerType == null)
            {
                return null;
            }

            // The type tests below run in order, and at most one blocking wrapper is applied.
            // Request types not named there run without any server or complex block.
            var controller = (Controller)ServiceLocator.Current.Resolve(controllerType);

            // Долгие операции выполняются под блокировкой сервера (и БД).
            if (request is CreateDictionariesRequest)
            {
                controller = new ServiceComplexBlockingBehaviour(controller, stateService, InternalLockState.DictionaryCreation);
            }
            else if (request is InitialNetworkDeploymentRequest)
            {
                controller = new ServiceComplexBlockingBehaviour(controller, stateService, InternalLockState.NetworkCreation);
            }
            else if (request is CalculateChangesInImportRequest || request is ImportRejectionRequest)
            {
                controller = new ServiceComplexBlockingBehaviour(controller, stateService, InternalLockState.NetworkExchange);
            }
            else if (request is NetworkRemovalRequest)
            {
                // Network removal and license updates take the plain server block with a timeout
                // message, not the complex block with a lock state.
                controller = new ServiceBlockingBehaviour(controller, stateService, Resources.RemoveTrustedNetworkServerBlockMessage);
            }
            else if (request is UpdateLicenseConstraintsRequest)
            {
                controller = new ServiceBlockingBehaviour(controller, stateService, Resources.TimeoutOfOperationOfDistributionLicensesExceedOperationWillBeCanceled);
            }

            // Every controller, blocked or not, is wrapped in logging and then in request info, so
            // RequestInfoBehavior is always the outermost layer. The caller of Execute always gets
            // this wrapper.
            return new RequestInfoBehavior(new LoggingParametersControllerBehaviour(controller));
        }

        #endregion
    }
}
