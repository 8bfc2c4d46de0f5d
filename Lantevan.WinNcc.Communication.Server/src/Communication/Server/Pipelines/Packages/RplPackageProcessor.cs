/*
 * Processes an incoming RPL package and does not rethrow failures. Process buffers the content and
 * resolves the sender from its 48-bit address; the sender must be in the own network and
 * registered on the RC applied task. It then parses the request, logs the envelope, sends a
 * receipt and saves an RplRequest. After that it runs the parsed operations in a transaction. For
 * a request that is not a rejection it then creates directories and KCA entities. Shared per-call
 * state lives in two mutable fields: envelopeFileName keys every statistics pulse, and logEvents
 * collects audit actions through the LogAction callback while operations run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Lantevan.WinNcc.Communication.Server.Pipelines.RplRequestsManager;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Contracts.Packages;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Directories;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Envelopes;
using EnvelopeBuilder = Lantevan.WinNcc.Envelopes.EnvelopeBuilder;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.EventData;
using Lantevan.WinNcc.EventHandling.Server;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.Journals;
using Lantevan.WinNcc.Journals.AuditLogging;
using Lantevan.WinNcc.ServerAuthentication;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Workflow;
using Lantevan.WinNcc.Workflow.OperationHandlers;
using Unity;
using Lantevan.WinNcc.Communication.Server.Properties;
using Lantevan.WinNcc.Wrappers;

namespace Lantevan.WinNcc.Communication.Server.Pipelines.Packages
{
	/// <summary>
	///     Производит обработку запроса на формирование рассылочного пакета.
	/// </summary>
	public class RplPackageProcessor : IIncomingPackageProcessor, IDisposable
	{
		/// <summary>
		///     Инициализирует новый экземпляр класса <see cref="RplPackageProcessor" />.
		/// </summary>
		/// <param name="envelopeWrapper">
		///     The envelope wrapper.
		/// </param>
		/// <param name="repository">The repository.</param>
		/// <param name="directoriesManagerFactory">The directories manager factory.</param>
		/// <param name="logger">The envelope logger.</param>
		/// <param name="auditEventsLogger">The audit events logger.</param>
		/// <param name="statisticsController">Контроллер для сбора статистики.</param>
		/// <param name="eventsCache">Кэш событий.</param>
		[InjectionConstructor]
		public RplPackageProcessor(IEnvelopeWrapper envelopeWrapper, IEntityRepository repository, DirectoriesManagerFactory directoriesManagerFactory, IEnvelopeLogger logger, IAuditEventsLogger auditEventsLogger, IStatisticsController<StatisticsKeyForNccService> statisticsController,
			IEventsCache eventsCache, NccNodeCache nccNodeCache)
		{
			// Only the envelope wrapper and the directories manager factory are null-checked; the
			// other dependencies are stored as given.
			if (envelopeWrapper == null)
			{
				throw new ArgumentNullException("envelopeWrapper");
			}

			if (directoriesManagerFactory == null)
			{
				throw new ArgumentNullException("directoriesManagerFactory");
			}

			this.repository = repository;
			this.envelopeWrapper = envelopeWrapper;
			this.directoriesManagerFactory = directoriesManagerFactory;
			this.logger = logger;
			this.auditEventsLogger = auditEventsLogger;
			this.statisticsController = statisticsController;
			this.eventsCache = eventsCache;
			this.nccNodeCache = nccNodeCache;
		    // The own NCC address is read only as a precondition. It is not stored, but
		    // construction fails when the cache returns a null or empty address.
		    var owneNetworkNode = nccNodeCache.GetNccAddress();
			if (string.IsNullOrEmpty(owneNetworkNode))
			{
				throw new ArgumentNullException("ownNccNetworkNode");
			}
		}

		/// <summary>
		///     Освобождает неуправляемые ресурсы и при необходимости —управляемые.
		/// </summary>
		public void Dispose()
		{
			// The processor owns the injected repository and disposes it.
			if (repository != null)
			{
				repository.Dispose();
			}
		}

		/// <summary>
		///     Обрабатывает запрос на формирование рассылочного пакета.
		/// </summary>
		/// <param name="sessionId">The session id.</param>
		/// <param name="requestId">The request id.</param>
		/// <param name="package">The package.</param>
		public void Process(Guid sessionId, Guid requestId, IncomingPackage package)
		{
			// Assigned before any other step because every statistics pulse in the helper methods
			// uses this field as its key.
			envelopeFileName = package.Info.EnvelopeName;
			NetworkNode senderNetworkNode = null;
			string rplFileName;
			// The statistics context is disposed when processing ends, whether it succeeded or an
			// exception was caught below.
			using (var statistic = new RplStatisticsContext(envelopeFileName))
			{
				try
				{
					// The package stream is copied into memory so it can be read again. It is
					// wrapped in the logged container, sent back in a rejection answer and copied
					// into the KCA record.
					var content = new MemoryStream();
					package.GetContent().CopyTo(content);
					content.Position = 0;

					var container = new FileContainer(package.Info.ContentName, content);

					senderNetworkNode = GetNetworkNodeWithRcTask(package);

					// Takes the text before the first dot; for example "ABCDEFGH.rpl" gives
					// "ABCDEFGH" (8 characters, accepted) and "AB.rpl" gives "AB" (rejected). A
					// name starting with a dot yields an empty string and is rejected too.
					rplFileName = package.Info.ContentName.Split(new[] { '.' }).FirstOrDefault();

					if (rplFileName == null || rplFileName.Length < 8)
					{
						throw new ArgumentException("RplFileName");
					}

					// Parsing runs only after the sender has passed the own-network and
					// RC-registration checks.
					var parserResult = ParseRpl(package, senderNetworkNode);

					CreateEnvolopeDeliveredRecord(package, container, parserResult);

					// The receipt goes out before the request is saved and its operations run. A
					// later failure therefore still leaves an accepted receipt, followed by a
					// RequestCannotBeProcessed response.
					SendReceipt(package.Info, senderNetworkNode);

					// Saved and committed before the operations run, so the request row exists
					// even if the later steps fail.
					var request = SaveRplRequest(package, parserResult, senderNetworkNode);

					// The returned cache maps each operation id to its result. PostProcess uses it
					// to find the ids of the created node and user.
					var cache = ProcessOperations(parserResult);

					if (parserResult.RequestType != RplRequestType.Rejection)
					{
						// For creation requests the directories and KCA entities are created
						// first; the envelope is then marked as waiting for the KCA.
						PostProcess(request, parserResult, cache, content);

					    logger.UpdateEnvelopeStatus(package.Info.EnvelopeName, EnvelopeEventStatus.WaitingKCA, senderNetworkNode);
					}
					else
					{
                        // A rejection needs no entity creation: it is marked accepted and answered
                        // at once, and the answer carries the buffered original content.
                        logger.UpdateEnvelopeStatus(package.Info.EnvelopeName, EnvelopeEventStatus.Accepted, senderNetworkNode);
						envelopeWrapper.CreateRplResponseEnvelope(package.Info.ContentName, container.Content.ToByteArray(),
							senderNetworkNode.Id, EnvelopeEventStatus.SendAnswer, package.Info.EnvelopeName);
					}

					// Reached only on success, so the envelope-name event is never raised for a
					// failed package.
					var events = new BaseEventData[] { new EnvelopeNameEventData(package.Info.EnvelopeName) };
					RaiseEvents(events);
				}
				catch (LicenseException ex)
				{
					// The sender is null when the failure came from the sender lookup or the
					// checks on it. Then no response can be addressed, and the error is only
					// logged.
					if (senderNetworkNode != null)
					{
						envelopeWrapper.CreateRplResponseEnvelope(package.Info.ContentName, new byte[0], senderNetworkNode.Id, EnvelopeEventStatus.RequestCannotBeProcessed, package.Info.EnvelopeName);
					}

					WinNccLogger.WriteError(ex, "RplRequests");
				}
				catch (Exception ex)
				{
					if (senderNetworkNode != null)
					{
						envelopeWrapper.CreateRplResponseEnvelope(package.Info.ContentName, new byte[0],
							senderNetworkNode.Id, EnvelopeEventStatus.RequestCannotBeProcessed, package.Info.EnvelopeName);
					}

					WinNccLogger.WriteError(ex, "RplRequests");
				}
			}
		}

		/// <summary>
		///     Создает справочники.
		/// </summary>
		/// <param name="networkNodeId">Id сетевого узла.</param>
		private void CreateDirectories(int networkNodeId)
		{
			// Common data is initialised for the node before the manager is obtained. Common
			// dictionaries go through the processor's own repository, while node-specific
			// directories use a separately resolved repository that is saved and disposed here.
			statisticsController.Pulse(envelopeFileName, StatisticsKeyForNccService.DirectoriesCreationStarted);

			directoriesManagerFactory.InitializeCommonData(new[] { networkNodeId });
			using (var directoriesManager = directoriesManagerFactory.GetDirectoriesManager())
			{
				directoriesManager.CreateCommonDictionaries(new[] { networkNodeId }, repository);
				using (var entityRepository = ServiceLocator.Current.Resolve<EntityRepository>())
				{
					directoriesManager.CreateDirectories(entityRepository.GetById<NetworkNode>(networkNodeId), entityRepository);
					entityRepository.Save();
				}
			}

			// Events accumulated in the cache during directory creation are popped and published
			// only after both repositories have finished.
			var events = eventsCache.PopEventsData();
			RaiseEvents(events);
			statisticsController.Pulse(envelopeFileName, StatisticsKeyForNccService.DirectoriesCreationCompleted);
		}

		/// <summary>
		///     Создает сущности для РПЛ.
		/// </summary>
		/// <param name="networkNodeId">The network node id.</param>
		/// <param name="userId">The user id.</param>
		/// <param name="rplRequest">The rpl request.</param>
		/// <param name="createCertificate">The create certificate.</param>
		/// <param name="content">The content.</param>
		/// <exception cref="BusinessRuleException">SpecifyUserOrNetworkNodeForRPLRequest</exception>
		private void CreateEntitiesForRpl(int networkNodeId, int userId, RplRequest rplRequest, bool createCertificate, Stream content)
		{
			Collective collective = null;
			NetworkNode networkNode = null;
			User user = null;

			// Zero means the id was not supplied, so that entity stays null and the check below
			// throws.
			if (networkNodeId != 0)
			{
				networkNode = repository.GetById<NetworkNode>(networkNodeId);
			}

			if (userId != 0)
			{
				user = repository.GetById<User>(userId);
			}

			if (user == null || networkNode == null)
			{
				throw new BusinessRuleException(Resources.SpecifyUserOrNetworkNodeForRPLRequest);
			}

			// Picks the first collective of the user that belongs to this node; without one the
			// request cannot be tied to a collective and a BusinessRuleException naming the user
			// and network is thrown.
			collective = user.Collectives.FirstOrDefault(item => item.NetworkNode.Id == networkNode.Id);

			if (collective == null)
			{
				throw new BusinessRuleException(string.Format(Resources.UserAndNetworkNodeDontHaveACollective, user.Name, networkNode.Network));
			}

			// The node is refreshed from storage before the KCA record is built and the request is
			// linked to it.
			repository.Refresh(new EntityKeyObject[] { networkNode });
			// The whole buffered request is copied from position zero into a byte array and stored
			// with the KCA record; the length is cast to int.
			var contentParsedRpl = new byte[content.Length];
			content.Position = 0;
			content.Read(contentParsedRpl, 0, (int)content.Length);
			var rplForKca = new RplForKca(rplRequest, collective, createCertificate, RplKcaStatus.Created, ActionTypeForKca.Add, contentParsedRpl);
			rplRequest.AddNetworkObject(user);
			rplRequest.AddNetworkObject(networkNode);

			// Persists the KCA record and the request links in one save; events gathered in the
			// cache are then popped and published.
			repository.Save();
			var events = eventsCache.PopEventsData();
			RaiseEvents(events);
		}

		/// <summary>
		///     Создает запись о доставке конверта.
		/// </summary>
		/// <param name="package">The package.</param>
		/// <param name="container">The container.</param>
		/// <param name="parserResult">The parser result.</param>
		private void CreateEnvolopeDeliveredRecord(IncomingPackage package, FileContainer container, RplRequestParserResult parserResult)
		{
			statisticsController.Pulse(envelopeFileName, StatisticsKeyForNccService.RequestEnvelopeLogStarted);
			// The request type is stored with the envelope record in the form returned by
			// GetRplTypeForLogging.
			var properties = new Dictionary<string, object>
				{
					{ "RplRequestType", GetRplTypeForLogging(parserResult.RequestType) }
				};
			var envelopeInfo = new EnvelopeInformation(
				package.Info.EnvelopeName,
				new[]
					{
						new EnvelopePrivateHeader
						{
							// The sender address is written as 12 upper-case hex digits, for
							// example 0x1A0002000003 gives "1A0002000003".
							NetworkAdress = package.Info.SenderAddress.ToString("X12"),
							TransportEnvelopeName = package.Info.EnvelopeName
						}
					});
			// A logging failure is written to the error log and swallowed, so processing of the
			// request goes on without the envelope record.
			try
			{
				logger.CreateEnvelopeRecord(envelopeInfo, EnvelopeType.Rpl, EnvelopeEventStatus.Accepted, new[] { container }, properties, null);
			}
			catch (Exception ex)
			{
				WinNccLogger.WriteError(ex, string.Format("Не удалось залогировать конверт {0}", envelopeInfo.Name), "RplRequests");
			}

			statisticsController.Pulse(envelopeFileName, StatisticsKeyForNccService.RequestEnvelopeLogCompleted);
		}

		/// <summary>
		///     Получает сетевой узел отправителя включая адрес ЦУС.
		/// </summary>
		/// <param name="networkNode">The network node.</param>
		/// <returns>
		///     The <see cref="Lantevan.WinNcc.Envelopes.EnvelopeBuilder.NetworkNodeInfo" />.
		/// </returns>
		private EnvelopeBuilder.NetworkNodeInfo GetNetworkNodeInfo(NetworkNode networkNode)
		{
			// Reverses the hex form of the address, for example "1A0002000003" parses to
			// 0x1A0002000003. The inner network identifier is narrowed to short.
			return
				new EnvelopeBuilder.NetworkNodeInfo(long.Parse(networkNode.NetworkAddress, NumberStyles.HexNumber),
					(short)networkNode.InnerNetworkIdentifier);
		}

		/// <summary>
		///     Получает сетевой узел с регистрацией прикладной задачи «Защищенный канал управления».
		/// </summary>
		/// <param name="package">The package.</param>
		/// <returns>
		///     The <see cref="Lantevan.WinNcc.Edm.NetworkNode" />.
		/// </returns>
		/// <exception cref="System.ArgumentNullException">package</exception>
		/// <exception cref="System.ArgumentNullException">senderNetworkNode</exception>
		private NetworkNode GetNetworkNodeWithRcTask(IncomingPackage package)
		{
			if (package == null)
			{
				throw new ArgumentNullException("package");
			}

			// Checks run in this order: node found, node in the own network, node registered on
			// the RC applied task. The first failure throws and stops Process before parsing.
			var senderNetworkNode = GetSenderNetworkNode(package.Info.SenderAddress);

			if (senderNetworkNode == null)
			{
				throw new ArgumentNullException("senderNetworkNode");
			}

			if (!senderNetworkNode.Network.IsOwnNetwork)
			{
				throw new BusinessRuleException(Resources.NetworkNodeShouldBeFromOwnNetwork);
			}

			if (!senderNetworkNode.AppliedTaskRegistrations.Any(item => item.AppliedTask.Code == AppliedTaskNumber.RC))
			{
				throw new BusinessRuleException(Resources.NetworkNodeNotRegistredOnAppliedTask);
			}

			return senderNetworkNode;
		}

		/// <summary>
		///     Получает тип РПЛ для логирования.
		/// </summary>
		/// <param name="requestType">The request type.</param>
		/// <returns>
		///     The <see cref="Lantevan.WinNcc.Contracts.Enumerations.RplType" />.
		/// </returns>
		private RplType GetRplTypeForLogging(RplRequestType requestType)
		{
			switch (requestType)
			{
				case RplRequestType.CreateUserAndNode:
					return RplType.CreateDst;

				case RplRequestType.Rejection:
					return RplType.Rejection;

				// Every request type other than CreateUserAndNode and Rejection is logged as
				// Delete.
				default:
					return RplType.Delete;
			}
		}

		/// <summary>
		///     Получает сетевой узел рассыльщика.
		/// </summary>
		/// <param name="networkAddress">The network address.</param>
		/// <returns>
		///     The <see cref="NetworkNode" />.
		/// </returns>
		private NetworkNode GetSenderNetworkNode(long networkAddress)
		{
			// The 48-bit address is split into three 16-bit fields: bits 32–47 give the network,
			// bits 16–31 the coordinator and bits 0–15 the workstation. For example 0x1A0002000003
			// gives network 26, coordinator 2, workstation 3.
			var networkNumber = (int)((networkAddress & 0xFFFF00000000) >> 32); // 256 ^ 4
			var coordinatorNumber = (int)((networkAddress & 0xFFFF0000) >> 16);
			var workstationNumber = (int)(networkAddress & 0xFFFF);

			var coordinator = repository.GetCoordinatorByNumberInsideNetwork(networkNumber, coordinatorNumber);

			if (coordinator == null)
			{
				return null;
			}

			// Workstation number zero addresses the coordinator itself, so the coordinator is
			// returned without a workstation query.
			if (workstationNumber == 0)
			{
				return coordinator;
			}

			var query = new QueryObject(DomainModel.Workstation, false);
			query.Filters.AddProperty("Coordinator", coordinator.Id);
			query.Filters.AddProperty("NumberOnCoordinator", workstationNumber);
			query.TakeFirst();

			// Returns null when the coordinator has no workstation with that number, and Process
			// then fails with an ArgumentNullException.
			return repository.GetEntityObjectsByQuery<Workstation>(query).FirstOrDefault();
		}

		/// <summary>
		///     Обрабатывает действия перед их сохранением.
		/// </summary>
		/// <param name="id">The id of object.</param>
		/// <param name="objectType">Тип объекта.</param>
		/// <param name="events">The events.</param>
		private void LogAction(int id, DomainModel objectType, List<BaseEventData> events)
		{
			// Called back by the operation handler for each processed object. Objects with no
			// events get no audit action.
			if (!events.Any())
			{
				return;
			}

			logEvents.Add(new PerformedAction
				{
					Id = id,
					Events = events,
					ObjectType = objectType
				});
		}

		/// <summary>
		///     Парсит полученный конверт с РПЛ-ом.
		/// </summary>
		/// <param name="package">The package.</param>
		/// <param name="senderNetworkNode">The sender network node.</param>
		/// <returns>
		///     The <see cref="RplRequestParserResult" />.
		/// </returns>
		private RplRequestParserResult ParseRpl(IncomingPackage package, NetworkNode senderNetworkNode)
		{
			var parser = new RplRequestParser();
			// The content is read again from the package rather than from the buffered copy made
			// in Process.
			var source = new RplRequestFileBasedSource(package.GetContent());

			// The sender must be a Workstation at runtime; otherwise the cast throws and Process
			// answers RequestCannotBeProcessed.
			var result = parser.ProcessRequest(source, (Workstation)senderNetworkNode, repository);

			return result;
		}

		/// <summary>
		///     Выполняет действия, необходимые для успешной обработки РПЛ (в основном - создание справочников и сущностей для РК).
		/// </summary>
		/// <param name="rplRequest">The rpl request.</param>
		/// <param name="parserResult">The parser result.</param>
		/// <param name="cache">The operations cache.</param>
		/// <param name="requestContent">The request content.</param>
		/// <exception cref="Lantevan.WinNcc.Exceptions.BusinessRuleException">SpecifyUserOrNetworkNodeForRPLRequest</exception>
		private void PostProcess(RplRequest rplRequest, RplRequestParserResult parserResult, IOperationContainerHandlerCache cache, Stream requestContent)
		{
			int? networkNode = null, user = null;
			// Only the first workstation operation and the first user operation are considered.
			// Their results are looked up in the cache by operation id.
			var createNodeOperation = parserResult.OperationContainer.FirstOrDefault(item => item.ObjectType == DomainModel.Workstation);
			var createUserOperation = parserResult.OperationContainer.FirstOrDefault(item => item.ObjectType == DomainModel.User);

			if (createNodeOperation != null)
			{
				var createNodeResult = cache.Get(createNodeOperation.Id);

				if (createNodeResult != null)
				{
					networkNode = createNodeResult.Id;
				}
			}

			if (createUserOperation != null)
			{
				var createUserResult = cache.Get(createUserOperation.Id);

				if (createUserResult != null)
				{
					user = createUserResult.Id;
				}
			}

			// Both ids are required: a missing operation or a missing cached result throws before
			// anything is created.
			if (!networkNode.HasValue || !user.HasValue)
			{
				throw new BusinessRuleException(Resources.SpecifyUserOrNetworkNodeForRPLRequest);
			}

			// Directories are created before the KCA entities.
			CreateDirectories(networkNode.Value);
			CreateEntitiesForRpl(networkNode.Value, user.Value, rplRequest, parserResult.CreateCertificate, requestContent);
		}

		/// <summary>
		///     Обрабатывает операции, сформированные по полученному РПЛ.
		/// </summary>
		/// <param name="parserResult">
		///     The parser result.
		/// </param>
		/// <returns>
		///     The <see cref="IOperationContainerHandlerCache" />.
		/// </returns>
		private IOperationContainerHandlerCache ProcessOperations(RplRequestParserResult parserResult)
		{
			statisticsController.Pulse(envelopeFileName, StatisticsKeyForNccService.RequestProccessingStarted);

			// The list is cleared because it is an instance field reused by every call; LogAction
			// fills it while the transaction runs.
			logEvents.Clear();
			var operationContainerHandler = new OperationContainerHandler(LogAction);
			var cache = operationContainerHandler.ProcessSequenceOfOperationsWithTransaction(parserResult.OperationContainer);

			// Events from all actions are published once each, with duplicates removed. Every
			// action then gets one audit record under the registration-point session.
			RaiseEvents(logEvents.SelectMany(x => x.Events).Distinct());

			logEvents.ForEach(x => auditEventsLogger.CreateRecord(x.Id, x.ObjectType, UserSessionManager.RegPointSession, x.Events));
			statisticsController.Pulse(envelopeFileName, StatisticsKeyForNccService.RequestProccessingCompleted);
			return cache;
		}

		/// <summary>
		///     Поднимает события о действиях над объектами.
		/// </summary>
		/// <param name="events">The events.</param>
		private void RaiseEvents(IEnumerable<BaseEventData> events)
		{
			IEventPublisher pub = SingletonEventPublisher.Instance;
			// Each call publishes under an empty session id and a fresh request id.
			pub.RaiseEvents(Guid.Empty, Guid.NewGuid(), events);
		}

		/// <summary>
		///     Сохраняет РПЛ-запрос.
		/// </summary>
		/// <param name="package">The package.</param>
		/// <param name="parserResult">The parser result.</param>
		/// <param name="senderNetworkNode">The sender network node.</param>
		/// <returns>
		///     The <see cref="Lantevan.WinNcc.Edm.RplRequest" />.
		/// </returns>
		private RplRequest SaveRplRequest(IncomingPackage package, RplRequestParserResult parserResult, NetworkNode senderNetworkNode)
		{
			// The parsed operation container is serialized with the data contract serializer and
			// stored in the request, which is created with status Accepted.
			var operations = SerializerHelper.DataContractSerializer.Serialize<OperationContainerBase>((OperationContainerBase)parserResult.OperationContainer, null);
			var rplRequest = new RplRequest(package.Info.EnvelopeName, package.Info.ContentName, senderNetworkNode, RplRequestStatus.Accepted, parserResult.RequestType, operations);

			repository.Add(rplRequest);
			repository.Save();
			return rplRequest;
		}

		/// <summary>
		///     Посылает квитанцию.
		/// </summary>
		/// <param name="packageInfo">
		///     The package info.
		/// </param>
		/// <param name="senderNetworkNode">
		///     The sender network node.
		/// </param>
		private void SendReceipt(IncomingPackageInfo packageInfo, NetworkNode senderNetworkNode)
		{
			statisticsController.Pulse(envelopeFileName, StatisticsKeyForNccService.ReceiptEnvelopeSendStarted);

			// The receipt is addressed through the sender's parsed hex address and inner network
			// identifier, and it acknowledges the received content file.
			envelopeWrapper.CreateReceiptEnvelopeFile(GetNetworkNodeInfo(senderNetworkNode), packageInfo.EnvelopeName, EnvelopeEventStatus.Accepted,
				EnvelopeCommandType.SentFilesAck, EnvelopeKind.AppliedTicket, packageInfo.ContentName);

			statisticsController.Pulse(envelopeFileName, StatisticsKeyForNccService.ReceiptEnvelopeSendCompleted);
		}
		private readonly IAuditEventsLogger auditEventsLogger;
		private readonly DirectoriesManagerFactory directoriesManagerFactory;
		private readonly IEnvelopeWrapper envelopeWrapper;
		private readonly IEventsCache eventsCache;
		private readonly IEnvelopeLogger logger;
		/// <summary>
		/// Audit actions collected during one ProcessOperations call; cleared at the start of each
		/// call.
		/// </summary>
		private readonly List<PerformedAction> logEvents = new List<PerformedAction>();
		private readonly NccNodeCache nccNodeCache;
		private readonly IEntityRepository repository;
		private readonly IStatisticsController<StatisticsKeyForNccService> statisticsController;
		/// <summary>
		/// Envelope name of the package being processed, overwritten at the start of every Process
		/// call.
		/// </summary>
		private string envelopeFileName;
	}
}
