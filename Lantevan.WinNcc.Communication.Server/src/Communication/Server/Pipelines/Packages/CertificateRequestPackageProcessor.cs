/*
 * Handles a certificate request package by resolving the sender's network node from its address
 * and journalling the envelope. Oversized content gets a "cannot be processed" receipt. Otherwise
 * the content is saved as an RcRequest inside a transaction, an accepted receipt is sent and the
 * cached events are published. Any exception thrown inside Process's try block is logged and sent
 * back to the session as an error event. Every dependency except the publisher falls back to the
 * service locator when passed as null.
 */
namespace Lantevan.WinNcc.Communication.Server.Pipelines.Packages
{
    using System;
    using System.Collections.Generic;
	using System.IO;

	using Lantevan.WinNcc.Communication.Server.Properties;
	using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.DataContracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.Packages;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.EventHandling.Common;
	using Lantevan.WinNcc.Exceptions;
    using Lantevan.WinNcc.Journals;
	using Lantevan.WinNcc.Envelopes;
	using EnvelopeBuilder = Lantevan.WinNcc.Envelopes.EnvelopeBuilder;
    using Lantevan.WinNcc.ServiceLocation;
	using Lantevan.WinNcc.Wrappers;

	using Unity;

	/// <summary>
	/// Представляет процессор запросов на выдачу сертификатов
	/// </summary>
	public class CertificateRequestPackageProcessor : IIncomingPackageProcessor, IDisposable
	{
		/// <summary>
		/// Максимально допустимый размер пакета в байтах = 100 Кб
		/// </summary>
		private readonly uint maxPackageSize = 102400;

		/// <summary>
		/// Энвелоп-враппер
		/// </summary>
		private readonly IEnvelopeWrapper envelopeWrapper;

		/// <summary>
		/// Кэш событий
		/// </summary>
		private readonly IEventsCache eventsCache;

		/// <summary>
		/// Сервис журналирования конвертов
		/// </summary>
		private readonly IEnvelopeLogger logger;

		/// <summary>
		/// Паблишер событий
		/// </summary>
		private readonly IEventPublisher publisher;

		/// <summary>
		/// Репозиторий сущностей
		/// </summary>
		private readonly IEntityRepository repository;

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="CertificateRequestPackageProcessor"/>
		/// </summary>
		/// <param name="repository">Репозиторий сущностей</param>
		/// <param name="publisher">Паблишер событий</param>
		/// <param name="eventsCache">Кэш событий</param>
		/// <param name="logger">Сервис журналирования конвертов</param>
		/// <param name="envelopeWrapper">Энвелоп-враппер</param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="publisher"/> имеет значение <c>null</c>.
		/// </exception>
		[InjectionConstructor]
		public CertificateRequestPackageProcessor(IEntityRepository repository, IEventPublisher publisher, IEventsCache eventsCache, IEnvelopeLogger logger, IEnvelopeWrapper envelopeWrapper)
		{
			// The publisher is the only dependency with no service-locator fallback, so the
			// single-argument constructor, which passes null for all the others, still needs a
			// real publisher.
			if (publisher == null)
			{
				throw new ArgumentNullException("publisher");
			}

			this.publisher = publisher;
			// A null logger is likewise resolved from the service locator.
			this.logger = logger ?? ServiceLocator.Current.Resolve<IEnvelopeLogger>();
			// A null repository, events cache or envelope wrapper is resolved from the service
			// locator in the same way.
			this.repository = repository ?? ServiceLocator.Current.Resolve<IEntityRepository>();
			this.eventsCache = eventsCache ?? ServiceLocator.Current.Resolve<IEventsCache>();
			this.envelopeWrapper = envelopeWrapper ?? ServiceLocator.Current.Resolve<IEnvelopeWrapper>();
		}
		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="CertificateRequestPackageProcessor"/>
		/// </summary>
		/// <param name="publisher">Паблишер событий</param>
		public CertificateRequestPackageProcessor(IEventPublisher publisher) : this(null, publisher, null, null, null) {}

		/// <summary>
		/// Освобождает все ресурсы, занятые объектом <see cref="CertificateRequestPackageProcessor"/>
		/// </summary>
		public void Dispose()
		{
			// Only the repository is released here; the other dependencies are not disposed by
			// this class.
			this.repository.Dispose();
		}

		/// <summary>
		/// Производит обработку пакета
		/// </summary>
		/// <param name="sessionId">Идентификатор сессии клиента, отправившего пакет</param>
		/// <param name="requestId">Идентификатор запроса, сформированного при обработке пакета</param>
		/// <param name="request">Пакет с сообщением от клиента</param>
		public void Process(Guid sessionId, Guid requestId, IncomingPackage request)
		{
			// This check sits outside the try block, so a null request reaches the caller as an
			// exception instead of being published as an error event.
			if (request == null)
			{
				throw new ArgumentNullException("request");
			}

			try
			{
				Stream requestContent = request.GetContent();
				// An empty content stream throws here, and the catch below turns it into an error
				// event that carries the envelope name in its message.
				if (requestContent.Length <= 0)
				{
					throw new ArgumentException("Content of request is empty. EnvelopeName :" + request.Info.EnvelopeName);
				}
				// The copy is rewound to the start so the journal record reads the whole content,
				// and its length is what the size limit is checked against.
				MemoryStream contentMemoryStream = new MemoryStream();
				requestContent.CopyTo(contentMemoryStream);
				contentMemoryStream.Position = 0;
				FileContainer container = new FileContainer(request.Info.ContentName, contentMemoryStream);

				// The processing time is recorded in local time together with the journal record.
				Dictionary<string, object> additionalInfo = new Dictionary<string, object>
					                                            {
						                                            { "ProcessDate", DateTime.Now }
					                                            };
				EnvelopeInformation envelopeInformation = new EnvelopeInformation(request.Info.EnvelopeName, new []
					                                                                                             {
						                                                                                             new EnvelopePrivateHeader()
							                                                                                             {
								                                                                                             // "X12" writes the address as 12 uppercase hex
								                                                                                             // digits padded with zeros, e.g. 0x1A2B0003 becomes
								                                                                                             // "00001A2B0003".
								                                                                                             NetworkAdress =	request.Info.SenderAddress.ToString("X12"),
									                                                                                         TransportEnvelopeName = request.Info.EnvelopeName
							                                                                                             }
					                                                                                             });

				// The node is looked up before the size check, so an unknown sender gets no
				// journal record and no receipt, whatever the package size.
				var networkNode = GetNetworkNode(request.Info.SenderAddress);
				if (networkNode == null)
				{
					// The exception is caught below, so the sender address in this message reaches
					// the session as an error event.
					var notFoundException = new BusinessRuleException(string.Format(Resources.NetworkNodeWithNetworkAddressNotFound, request.Info.SenderAddress));
					throw notFoundException;
				}

				// The limit is inclusive: content of exactly 102400 bytes passes, while 102401
				// bytes takes this branch.
				if (contentMemoryStream.Length > maxPackageSize)
				{
					// In this branch the rejected envelope is still journalled with its content,
					// but no RcRequest is stored and no events are published.
					logger.CreateEnvelopeRecord(envelopeInformation, EnvelopeType.Certificate, EnvelopeEventStatus.RequestCannotBeProcessed, new []{ container }, additionalInfo);
					this.CreateAndSendReceipt(request.Info.SenderAddress, (short)networkNode.InnerNetworkIdentifier, request.Info.EnvelopeName, request.Info.ContentName, EnvelopeEventStatus.RequestCannotBeProcessed);
					return;
				}
				
				logger.CreateEnvelopeRecord(envelopeInformation, EnvelopeType.Certificate, EnvelopeEventStatus.Accepted, new[] { container }, additionalInfo);
				
				// Complete is called only after Save succeeds, so if Add or Save throws, the scope
				// is disposed without being completed.
				using (var scope = new Lantevan.WinNcc.Core.TransactionScopeDecorator(System.Transactions.TransactionScopeOption.Required))
				{
					RcRequest rcRequest = new RcRequest();

					// The stored bytes come from a fresh GetContent call rather than from the
					// memory copy made above, and the buffer is sized to that stream's length.
					using (var requestContentStream = request.GetContent())
					{
						var buffer = new Byte[requestContentStream.Length];
						requestContentStream.Read(buffer, 0, buffer.Length);
						rcRequest.Content = buffer;
					}

					// The node resolved earlier becomes the request's owner, so the request is
					// tied to the coordinator or workstation that sent it.
					rcRequest.NetworkNode = networkNode;
					rcRequest.FileName = request.Info.ContentName;
					rcRequest.EnvelopeName = request.Info.EnvelopeName;
					this.repository.Add(rcRequest);
					this.repository.Save();

					scope.Complete();
				}

				// The accepted receipt goes out only after the transaction block has finished,
				// using the default Accepted status.
				this.CreateAndSendReceipt(request.Info.SenderAddress, (short)networkNode.InnerNetworkIdentifier, request.Info.EnvelopeName, request.Info.ContentName);
				// PopEventsData takes the events collected in the shared cache during processing,
				// and they are published for this session and request.
				var events = this.eventsCache.PopEventsData();
				this.publisher.RaiseEvents(sessionId, requestId, events);
			}
			catch (Exception ex)
			{
				// Failures are logged under the "KcaInteraction" category, and the client gets
				// only the exception message as an error event.
				WinNccLogger.WriteError(ex, "KcaInteraction");
				this.publisher.RaiseEvents(
					sessionId,
					requestId,
					new[]
						{
							new InformationData
								{
									Message = ex.Message, 
									MessageType = MessageType.Error
								}
						});
			}
		}


		/// <summary>
		/// Формирует и отправляет конверт-квитанцию
		/// </summary>
		/// <param name="recipientNetworkAddress">Сетевой адрес получателя</param>
		/// <param name="recipientInnerNetworkId">Внутренний идентификатор получателя</param>
		/// <param name="envelopeName">Имя конверта</param>
		/// <param name="contentName">Имя передаваемого файла</param>
		/// <param name="envelopeEventStatus">Событие статуса.</param>
		private void CreateAndSendReceipt(long recipientNetworkAddress, short recipientInnerNetworkId, string envelopeName, string contentName, EnvelopeEventStatus envelopeEventStatus = EnvelopeEventStatus.Accepted)
		{
			// Every receipt built here is an AppliedTicket envelope with the SentFilesAck command
			// and names the file it acknowledges.
			var networkNodeInfo = new EnvelopeBuilder.NetworkNodeInfo(recipientNetworkAddress, recipientInnerNetworkId);
			this.envelopeWrapper.CreateReceiptEnvelopeFile(networkNodeInfo, envelopeName, envelopeEventStatus, EnvelopeCommandType.SentFilesAck, EnvelopeKind.AppliedTicket, contentName);
		}

		/// <summary>
		/// Возвращает сущность сетевого узла по его сетевому адресу
		/// </summary>
		/// <param name="networkAddress">Сетевой адрес</param>
		/// <returns>Сущность сетевого узла</returns>
		private NetworkNode GetNetworkNode(long networkAddress)
		{
			// The 12 hex digits are split into three 4-digit groups, e.g. 0x000100020003 gives
			// "000100020003" and then 1, 2 and 3.
			string workstationNetworkNumber = networkAddress.ToString("X12");

			int fourthPart = int.Parse(workstationNetworkNumber.Substring(0, 4), System.Globalization.NumberStyles.HexNumber);
			int fifthPart = int.Parse(workstationNetworkNumber.Substring(4, 4), System.Globalization.NumberStyles.HexNumber);
			int sixthPart = int.Parse(workstationNetworkNumber.Substring(8, 4), System.Globalization.NumberStyles.HexNumber);

			// The first two groups identify the coordinator, and a null result is returned to the
			// caller as "node not found".
			Coordinator coordinator = this.repository.GetCoordinatorByNumberInsideNetwork(fourthPart, fifthPart);
			if (coordinator == null)
			{
				return null;
			}

			// A third group of zero addresses the coordinator itself, while any other value is
			// looked up as a workstation numbered on that coordinator.
			if (sixthPart == 0)
			{
				return coordinator;
			}


			return this.repository.GetWorkstationByCoordinatorAndNumberOnCoordinator(coordinator, sixthPart);
		}

		/// <summary>
		/// Возвращает информацию о сетевом узле
		/// </summary>
		/// <param name="networkNode">Сущность сетевого узла</param>
		/// <returns>Информация о сетевом узле</returns>
		private EnvelopeBuilder.NetworkNodeInfo GetNetworkNodeInfo(NetworkNode networkNode)
		{
			// The node's stored hex address is parsed back into a long, e.g. "00001A2B0003" gives
			// 0x1A2B0003, together with its inner network identifier cast to short.
			return new EnvelopeBuilder.NetworkNodeInfo(long.Parse(networkNode.NetworkAddress, System.Globalization.NumberStyles.HexNumber), (short)networkNode.InnerNetworkIdentifier);
		}
	}
}
