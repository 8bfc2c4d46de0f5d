namespace Lantevan.WinNcc.Communication.Server.Pipelines.Packages
{
	using System;
	using System.IO;

	using Lantevan.WinNcc.Contracts.DataContracts;
	using Lantevan.WinNcc.Contracts.Packages;
	using Lantevan.WinNcc.Core;
	using Lantevan.WinNcc.EventHandling.Common;
	using Lantevan.WinNcc.Exceptions;
	using Lantevan.WinNcc.ServiceLocation;

	using Unity;
	using Unity.Resolution;

	/// <summary>
	/// Представляет реализацию <see cref="IIncomingPackageDataProcessor"/> по умолчанию
	/// </summary>
	public sealed class IncomingPackageDataProcessor : IIncomingPackageDataProcessor
	{
		/// <summary>
		/// Кэш событий
		/// </summary>
		private readonly IEventsCache eventsCache;

		/// <summary>
		/// Инициализирует статический класс <see cref="IncomingPackageDataProcessor"/>
		/// </summary>
		static IncomingPackageDataProcessor()
		{
			// Registration happens in both the static and the instance constructor; the name check
			// inside makes repeat calls harmless.
			RegisterPackageProcessor(typeof(CertificateRequestPackageProcessor), IncomingPackageKind.CertificateRequest);
			RegisterPackageProcessor(typeof(ImportPackageProcessor), IncomingPackageKind.ControlInfo);
			RegisterPackageProcessor(typeof(RplPackageProcessor), IncomingPackageKind.RplRequest);
		}

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="IncomingPackageDataProcessor"/>
		/// </summary>
		/// <param name="eventsCache">Кэш событий</param>
		[InjectionConstructor]
		public IncomingPackageDataProcessor(IEventsCache eventsCache)
		{
			RegisterPackageProcessor(typeof(CertificateRequestPackageProcessor), IncomingPackageKind.CertificateRequest);
			RegisterPackageProcessor(typeof(ImportPackageProcessor), IncomingPackageKind.ControlInfo);
			RegisterPackageProcessor(typeof(RplPackageProcessor), IncomingPackageKind.RplRequest);

			this.eventsCache = eventsCache ?? ServiceLocator.Current.Resolve<IEventsCache>();
		}

		/// <summary>
		/// Выполняет регистрацию процессора пакета
		/// </summary>
		/// <param name="processorType">Тип процессора пакета</param>
		/// <param name="packageType">Тип входящего пакета</param>
		public static void RegisterPackageProcessor(Type processorType, IncomingPackageKind packageType)
		{
			// Processors are registered under the package kind's name, which is the same key
			// ProcessPackage resolves with.
			var typeName = packageType.ToString();
			// An existing registration for the kind is kept, so a processor registered earlier is
			// never replaced.
			if (!ServiceLocator.Current.IsRegistered<IIncomingPackageProcessor>(typeName))
			{
				ServiceLocator.Current.RegisterType(typeof(IIncomingPackageProcessor), processorType, typeName);
			}
		}

		/// <summary>
		/// Выполняет обработку входящего пакета
		/// </summary>
		/// <param name="eventPublisher">Паблишер событий</param>
		/// <param name="package">Пакет входящих данных</param>
		public void Process(IEventPublisher eventPublisher, IncomingPackageData package)
		{
			if (eventPublisher == null)
			{
				throw new ArgumentNullException("eventPublisher");
			}

			if (package == null)
			{
				throw new ArgumentNullException("package");
			}

			// Пакет может обрабатываться длительное время. FileWatcher'у не нужно дожидаться окончания обработки пакета.
			var tempPackageFileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pak");
			// The package is copied to a temporary file that is deleted on close, so the source
			// stream is released before the long processing runs.
			using (var memoryStream = File.Create(tempPackageFileName, 4096, FileOptions.DeleteOnClose))
			{
				package.Content.CopyTo(memoryStream);
				memoryStream.Position = 0;
				IncomingPackage pak = null;
				var isPakBroken = false;

				// ReSharper disable ConditionIsAlwaysTrueOrFalse
				try
				{
					pak = IncomingPackage.Open(memoryStream);
				}
				catch (Exception exc)
				{
					// A package that cannot be opened is only logged and then dropped; no
					// processor runs for it.
					isPakBroken = true;
					WinNccLogger.WriteError(exc, @"Не удалось открыть *.pak; *.pak будет удален из очереди в FileWatcher и обработка запроса произведена не будет. Ошибка при чтении XML", "ServerInteraction");
				}
				finally
				{
					if (pak != null && isPakBroken)
					{
						pak.Dispose();
					}
				}

				// ReSharper restore ConditionIsAlwaysTrueOrFalse
				if (pak != null)
				{
					using (pak)
					{
						// The processor is passed the open package while the temporary file still
						// exists, since disposing the file stream deletes it.
						this.ProcessPackage(eventPublisher, package.SessionId, package.RequestId, pak);
					}
				}
			}
		}

		/// <summary>
		/// Выполняет обработку входящего пакета
		/// </summary>
		/// <param name="eventPublisher">Паблишер событий</param>
		/// <param name="sessionId">Идентификатор сессии сервера</param>
		/// <param name="requestId">Идентификатор запроса сервера</param>
		/// <param name="package">Входящий пакет данных</param>
		private void ProcessPackage(IEventPublisher eventPublisher, Guid sessionId, Guid requestId, IncomingPackage package)
		{
			try
			{
				// The caller's event publisher is injected into the processor in place of any
				// registered one.
				IIncomingPackageProcessor processor = 
					ServiceLocator.Current.Resolve<IIncomingPackageProcessor>(
						package.Info.PackageType.ToString(), 
						new DependencyOverride<IEventPublisher>(eventPublisher));
				try
				{
					processor.Process(sessionId, requestId, package);
				}
				finally
				{
					// Each processor is disposed after one package; the certificate processor
					// disposes its repository here.
					if (processor != null)
					{
						processor.Dispose();
					}
				}
			}
			catch (Exception exc)
			{
				WinNccLogger.WriteError(exc, "ServerInteraction");
			}
		}
	}
}
