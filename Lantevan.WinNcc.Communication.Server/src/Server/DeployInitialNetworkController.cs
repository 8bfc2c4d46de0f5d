/*
 * Runs the initial network deployment for a request and reports the outcome to the calling session
 * and to the audit journal. The deployer gets an OperationProgressNotifier. On success, the events
 * gathered in IEventsCache are published and a success audit record is written. On any exception,
 * the own network is checked through OwnNetworkService, the error is logged and published as one
 * error message, and a fault audit record is written; the exception is not rethrown.
 */
using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Communication.Server.Pipelines;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Settings;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Helpers;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Server;
using Lantevan.WinNcc.Journals.AuditLogging;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Workflow.InitialNetworkDeployment;
using Lantevan.WinNcc.Contracts.Journal;
using Lantevan.WinNcc.Contracts.Enumerations;
using Unity;

namespace Lantevan.WinNcc.Server
{
	/// <summary>
	/// Контроллер для инициализирующих операций <see cref="LongRunningOperationType.InitialNetworkDeployment"/>
	/// </summary>
	public class DeployInitialNetworkController : Controller
	{
		/// <summary>
		/// Контейнер лицензиий
		/// </summary>
		private readonly ILicenseContainer licenseContainer;

		#region Конструкторы

		/// <summary>
		/// Создает новый экземпляр класса <see cref="DeployInitialNetworkController"/>
		/// </summary> 
		/// <param name="licenseContainer">Контейнер лицензиий</param>
        public DeployInitialNetworkController(ILicenseContainer licenseContainer)
	    {
            this.licenseContainer = licenseContainer;
	    }

		#endregion

		#region Методы

        /// <summary> 
		/// Выполняет команду по сценарию 
		/// </summary> 
		/// <param name="sessionId">Идентификатор сессии</param> 
		/// <param name="request">Запрос</param> 
		public override void Execute(Guid sessionId, BaseRequest request)
		{
			var networkDeploymentRequest = request as InitialNetworkDeploymentRequest;
            // The network number is read before the try so both audit branches can use it; an
            // exception here leaves Execute without publishing anything.
            var networkId = licenseContainer.LicenseInfo.NetworkInformation.NetworkNumber;
            try
			{
				var notifier = new OperationProgressNotifier(SingletonEventPublisher.Instance, ServiceLocator.Current.Resolve<IEventsCache>(),
								sessionId, networkDeploymentRequest.RequestId, LongRunningOperationType.InitialNetworkDeployment);

			    // Holds the resolved InitialNetworkDeployer; the notifier is attached before the
			    // deployment starts.
			    var entityRepository = ServiceLocator.Current.Resolve<InitialNetworkDeployer>();
                entityRepository.Notifier = notifier;
				entityRepository.DeployInitialNetwork(networkDeploymentRequest);

				var events = new List<BaseEventData>();
				// The events gathered in the cache during the deployment are taken with
				// PopEventsData and raised to the session in one call.
				events.AddRange(ServiceLocator.Current.Resolve<IEventsCache>().PopEventsData());

				SingletonEventPublisher.Instance.RaiseEvents(sessionId, networkDeploymentRequest.RequestId, events);
                
                // The journal entry names the own network by the identifier JournalHelper derives
                // from the licensed network number.
                var logAuditData = new LogAuditData(sessionId, AuditEventsLoggerConsts.OwnNetworkDescription, JournalHelper.GetNetworkIdentifier(networkId), AuditEventType.InitialNetworkDeployment);
                LogSuccsessAuditEvent(logAuditData);
			}
			catch (Exception exception)
			{
                // The own network is checked before the failure is logged and published, and the
                // service is disposed right after.
                using (var bootstrapService = ServiceLocator.Current.Resolve<OwnNetworkService>())
                {
                    bootstrapService.CheckOwnNetwork();
                }

                var events = new List<BaseEventData>();
                WinNccLogger.WriteError(exception, WinNccCategory.Infrastructure);
                // The client sees only exception.Message; the full exception goes to the log
                // above.
                events.Add(new InformationData { Message = exception.Message, MessageType = MessageType.Error });

                SingletonEventPublisher.Instance.RaiseEvents(sessionId, networkDeploymentRequest.RequestId, events);
                // This is the same audit data as in the success branch, recorded as a fault.
                var logAuditData = new LogAuditData(sessionId, AuditEventsLoggerConsts.OwnNetworkDescription, JournalHelper.GetNetworkIdentifier(networkId), AuditEventType.InitialNetworkDeployment);
                LogFaultAuditEvent(logAuditData);
            }
		}
		#endregion
	}
}
