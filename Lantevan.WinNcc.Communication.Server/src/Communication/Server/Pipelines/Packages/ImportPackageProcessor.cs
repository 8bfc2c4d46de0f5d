namespace Lantevan.WinNcc.Communication.Server.Pipelines.Packages
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;

    using Lantevan.WinNcc.Communication.Server.NetworkImportManager;
	using Lantevan.WinNcc.Contracts;
	using Lantevan.WinNcc.Contracts.Enumerations;
	using Lantevan.WinNcc.Contracts.Packages;
	using Lantevan.WinNcc.Contracts.QueryObjects;
	using Lantevan.WinNcc.Core;
	using Lantevan.WinNcc.Edm;
	using Lantevan.WinNcc.EventHandling.Common;
	using Lantevan.WinNcc.Journals;
	using Lantevan.WinNcc.Envelopes;
	using EnvelopeBuilder = Lantevan.WinNcc.Envelopes.EnvelopeBuilder;

    using Unity;

	using ServiceLocator = Lantevan.WinNcc.ServiceLocation.ServiceLocator;
	using Lantevan.WinNcc.Wrappers;

	/// <summary>
	/// Представляет класс, отвечающий за выполнение действий при приеме пакета "Загрузить данные"
	/// </summary>
	public class ImportPackageProcessor : IIncomingPackageProcessor, IDisposable
	{
		/// <summary>
		/// Загрузчик данных
		/// </summary>
		private readonly NetworkInteractionDataLoader dataLoader;

		/// <summary>
		/// Сервис журналирования конвертов
		/// </summary>
		private readonly IEnvelopeLogger logger;

		/// <summary>
		/// Репозиторий сущностей
		/// </summary>
		private readonly IEntityRepository repository;

		/// <summary>
		/// Энвелоп
		/// </summary>
		private readonly IEnvelopeWrapper wrapper;

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="ImportPackageProcessor"/>
		/// </summary>
		/// <param name="dataLoader">Загрузчик данных</param>
		/// <param name="repository">Репозиторий сущностей</param>
		/// <param name="wrapper">Энвелоп</param>
		/// <param name="logger">Сервис журналирования конвертов</param>
		[InjectionConstructor]
		public ImportPackageProcessor(NetworkInteractionDataLoader dataLoader, IEntityRepository repository, IEnvelopeWrapper wrapper, IEnvelopeLogger logger)
		{
			// Repository, wrapper and logger are taken as given with no null check; only the data
			// loader has a service-locator fallback.
			this.repository = repository;
			this.wrapper = wrapper;
			this.logger = logger;
			this.dataLoader = dataLoader ?? ServiceLocator.Current.Resolve<NetworkInteractionDataLoader>();
		}

		/// <summary>
		/// Выполняет определенные в приложении задачи, связанные с освобождением или сбросом неуправляемых ресурсов
		/// </summary>
		public void Dispose() {}

		/// <summary>
		/// Обрабатывает коллекцию входящих данных
		/// </summary>
		/// <param name="sessionId">Идентификатор сессии сервера</param>
		/// <param name="requestId">Идентификатор запроса сервера</param>
		/// <param name="package">Пакет входящий данных с сообщениями от клиентов</param>
		public void Process(Guid sessionId, Guid requestId, IncomingPackage package)
		{
			if (package == null)
			{
				throw new ArgumentNullException("package");
			}

			using (Stream stream = package.GetContent())
			{
				// The copy is made for the journal, and its bytes are also passed whole to the
				// data loader.
				MemoryStream contentStream = new MemoryStream();
				var container = new FileContainer(package.Info.ContentName, contentStream);
				stream.CopyTo(container.Content);
				byte[] contentBytes = contentStream.ToArray();
				container.Content.Position = 0;
				NetworkNode senderNetworkNode = this.GetSenderNetworkNode(package.Info.SenderAddress);

				// An unknown sender is only logged as a warning; the data is still imported and a
				// receipt is still sent.
				if (senderNetworkNode != null)
				{
					var additionalInfo = new Dictionary<string, object> { { "NetworkName", senderNetworkNode.Network.Name } };
					EnvelopeInformation envelopeInformation = new EnvelopeInformation(package.Info.EnvelopeName, new[]
					{
						new EnvelopePrivateHeader
						{
							NetworkAdress = package.Info.SenderAddress.ToString("X12"),
							TransportEnvelopeName = package.Info.EnvelopeName
						}
					});

					this.logger.CreateEnvelopeRecord(envelopeInformation, EnvelopeType.Import, EnvelopeEventStatus.Accepted, new[] { container }, additionalInfo);
				}
				else
				{
					WinNccLogger.WriteWarning(string.Format("Не найден отправитель {0} конверта {1} с МСИ", package.Info.SenderAddress.ToString("X12"), package.Info.EnvelopeName), "ReceiveEnvelopes");
				}

				// The upper 32 bits of the sender address are passed to the loader; the lower word
				// of the second BitConverter call gives these bits on little-endian machines.
				using (var loaderStream = new MemoryStream(contentBytes))
				{
					this.dataLoader.LoadImport(sessionId, requestId, loaderStream, package.Info.EnvelopeName, BitConverter.ToInt32(BitConverter.GetBytes(package.Info.SenderAddress), 4), 0);
				}
				this.SendReceipt(package);
			}
		}

		/// <summary>
		/// Возвращает сетевой узел с информацией
		/// </summary>
		/// <param name="address">Адрес</param>
		/// <returns>Сетевой узел с информацией</returns>
		private EnvelopeBuilder.NetworkNodeInfo GetNetworkNodeInfo(long address)
		{
			NetworkNode networkNode = this.GetSenderNetworkNode(address);
			// With no matching node the receipt still goes out, to the raw address with inner
			// identifier 0.
			return networkNode == null ? new EnvelopeBuilder.NetworkNodeInfo(address, 0) : this.GetNetworkNodeInfo(networkNode);
		}

		/// <summary>
		/// Возвращает сетевой узел с информацией
		/// </summary>
		/// <param name="networkNode">Сетевой узел</param>
		/// <returns>Сетевой узел с информацией</returns>
		private EnvelopeBuilder.NetworkNodeInfo GetNetworkNodeInfo(NetworkNode networkNode)
		{
			return new EnvelopeBuilder.NetworkNodeInfo(long.Parse(networkNode.NetworkAddress, System.Globalization.NumberStyles.HexNumber), (short)networkNode.InnerNetworkIdentifier);
		}

		/// <summary>
		/// Возвращает сущность сетевого узла отправителя
		/// </summary>
		/// <param name="networkAddress">Сетевой адрес</param>
		/// <returns>Сущность сетевого узла отправителя</returns>
		private NetworkNode GetSenderNetworkNode(long networkAddress)
		{
			// The same split as the hex form: bits 32-47 are the network number, 16-31 the
			// coordinator, 0-15 the number on the coordinator.
			int fourthPart = (int)((networkAddress & 0xFFFF00000000) >> 32);
			int fifthPart = (int)((networkAddress & 0xFFFF0000) >> 16);
			int sixthPart = (int)(networkAddress & 0xFFFF);
			Coordinator coordinator = this.repository.GetCoordinatorByNumberInsideNetwork(fourthPart, fifthPart);
			// When no coordinator matches, a workstation is searched directly by all three
			// numbers.
			if (coordinator == null)
			{
				var query = new QueryObject(DomainModel.Workstation, false, false);

				query.Filters.AddProperty("CoordinatorNumber", fifthPart);
				query.Filters.AddProperty("NumberOnCoordinator", sixthPart);
				query.Filters.AddProperty("NetworkNumber", fourthPart);

				return this.repository.GetEntityObjectsByQuery<Workstation>(query).FirstOrDefault();
			}

			// A zero number on the coordinator means the sender is the coordinator itself.
			if (sixthPart == 0)
			{
				return coordinator;
			}

			var workstationQuery = new QueryObject(DomainModel.Workstation, false, false);

			workstationQuery.Filters.AddProperty("Coordinator", coordinator.Id);
			workstationQuery.Filters.AddProperty("NumberOnCoordinator", sixthPart);
			workstationQuery.Filters.AddProperty("NetworkNumber", fourthPart);

			return this.repository.GetEntityObjectsByQuery<Workstation>(workstationQuery).FirstOrDefault();
		}

		/// <summary>
		/// Отправляет подтверждение приема пакета
		/// </summary>
		/// <param name="package">Пакет входящих данных</param>
		private void SendReceipt(IncomingPackage package)
		{
			var nodeInfo = GetNetworkNodeInfo(package.Info.SenderAddress);
			this.wrapper.CreateReceiptEnvelopeFile(nodeInfo, package.Info.EnvelopeName, EnvelopeEventStatus.Accepted, EnvelopeCommandType.AckExpFilesCmd, EnvelopeKind.AppliedTicket, null);
		}
	}
}
