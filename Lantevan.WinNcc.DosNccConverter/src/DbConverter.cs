/*
 * Converts a DOS-era database folder into the WinNcc database by running an ordered chain of step
 * converters. The constructor validates the folder, opens a raw SQL connection from the entity
 * connection string, registers a shared license container and builds the step list, whose
 * registration order is the execution order. Convert runs each step and stops at the first one
 * that asks to stop. It then links the own network to trusted networks, cleans import tables and
 * writes an audit record. Separate methods read, set and clear a database lock through the
 * "Journals" connection.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Journal;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Journals;
using Lantevan.WinNcc.Journals.AuditLogging;
using Lantevan.WinNcc.Licensing;
using Lantevan.WinNcc.ServiceLocation;
using System;
using System.Collections.Generic;
using System.Data.EntityClient;
using Stubs.SqlServer;
using System.IO;
using System.Linq;
using Lantevan.WinNcc.DosNccConverter.Properties;
using Lantevan.WinNcc.EventHandling.Common;
using Unity;

namespace Lantevan.WinNcc.DosNccConverter
{
	/// <summary>
	/// Конвертор ПО ДОС БД.
	/// </summary>
	/// <seealso cref="Lantevan.WinNcc.DosNccConverter.BaseDbConverter" />
	public class DbConverter : BaseDbConverter
	{
		#region Static Fields

		/// <summary>
		/// Static, so one login is shared by every converter instance; it stays null until
		/// SetUserLogin is called and is written as the user of each audit record.
		/// </summary>
		private static string userLogin;

		#endregion Static Fields

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="DbConverter"/> class.
		/// </summary>
		/// <exception cref="Lantevan.WinNcc.DosNccConverter.DosConverterException">
		/// В выбранной папке нет ДОС БД или она повреждена.
		/// </exception>
		public DbConverter(string winNccConnectionString, string dosNccPath)
			: base()
		{
			// Runs before the try block, so a missing or incomplete folder throws
			// DosConverterException without being written to the error log.
			ValidateDosNccPath(dosNccPath);
			try
			{
				// From here on DosNccPath is the DB subfolder, and the Import and Export folders
				// are found through its parent. For example, "C:\Dos" becomes "C:\Dos\DB", and the
				// import folder becomes "C:\Dos\Import".
				DosNccPath = Path.Combine(dosNccPath, "DB");
				var connectionStringBuilder = new EntityConnectionStringBuilder(winNccConnectionString);
				// Takes only the provider part of the entity connection string, so the converters
				// can share a plain SQL connection.
				WinNccConnection = new SqlConnection(connectionStringBuilder.ProviderConnectionString.Trim());
				LicenseContainer = new LicenseContainer();
				// Registered in the service locator so that LogDosNccConvertionEvent later
				// resolves this same container to read the network number.
				ServiceLocator.Current.RegisterInstance<ILicenseContainer>(LicenseContainer);
				// Must come after DosNccPath and WinNccConnection are set, because the step
				// constructors receive both.
				InitConvertors(winNccConnectionString, LicenseContainer);
			}
			catch (Exception ex)
			{
				// Logs and rethrows the original exception, so the caller still sees the failure.
				WinNccLogger.WriteError(ex, "Произошла ошибка при инициализации конвертора", "Converter");
				throw;
			}
		}

		#endregion Constructors

		#region Public Methods

		/// <summary>
		/// Устанавливает логин пользователя.
		/// </summary>
		/// <param name="userLogin">Логин пользователя.</param>
		public static void SetUserLogin(string userLogin)
		{
			DbConverter.userLogin = userLogin;
		}

		/// <summary>
		/// Очищает блок с базы данных
		/// </summary>
		public void ClearDbBlock()
		{
			// The lock is reached through the connection string of the "Journals" connection from
			// the service locator, not through WinNccConnection.
			var serverLock = new ServerLockWrapper(ServiceLocator.Current.Resolve<SqlConnection>("Journals").ConnectionString);
			serverLock.ResetDbLock();
		}

		/// <summary>
		/// Запускает конвертирование данных
		/// </summary>
		public override void Convert()
		{
			try
			{
				// The connection is opened only when it is Closed; any other state is left as it
				// is, and every step shares this one connection.
				if (WinNccConnection.State == System.Data.ConnectionState.Closed)
				{
					WinNccConnection.Open();
				}

				// Steps run in the order InitConvertors registered them.
				foreach (var converter in Convertors)
				{
					GetInformationAboutConvertor(converter);

					converter.DoWork();

					// The lambda is called immediately, so it is just the negation of
					// ShouldContinue for the step that has just finished.
					var doStop = new Func<bool>(() => !converter.ShouldContinue());
					if (doStop())
					{
						// A stopped run records a fault and returns early, skipping the network
						// linking, the import-table cleanup and the clearing of the name cache.
						LogDosNccConvertionEvent(AuditEventState.Fault);
						return;
					}

					NotifyConvertionStepCompleted(converter);
				}

				// These finishing steps run only after every step has completed, and the success
				// audit record is written last.
				CreateLinksWithNcc();

				CleanImportTables();

				LogDosNccConvertionEvent();

				// Внутри конвертера содержится статический словарь,
				// который кэширует имена для конвертируемых объектов
				ObjectNameConvertor.ClearCachedNames();
			}
			catch (Exception ex)
			{
				// Any exception records a fault audit event before it is rethrown; the cached
				// object names are not cleared on this path.
				WinNccLogger.WriteError(ex, "Произошла ошибка при работе конвертора", "Converter");
				LogDosNccConvertionEvent(AuditEventState.Fault);
				throw;
			}
		}

		/// <summary>
		/// Проверяет, установлена ли внутренняя блокировка базы ДОС БД менеджером межсетевых взаимодействий
		/// </summary>
		/// <returns><c>true</c> если установлено диалоговое окно или выполняется обратный протокол, 
		/// установлена блокировка чтения базы данных, <c>false</c> в противном случае</returns>
		public bool IsDbBlockedByKca()
		{
			var serverLock = new ServerLockWrapper(ServiceLocator.Current.Resolve<SqlConnection>("Journals").ConnectionString);
			var currentState = serverLock.ReadCurrentState();
			var kcaLockStates = new[] { InternalLockState.KcaModifyData, InternalLockState.KcaModifyData, InternalLockState.KcaModifyData };
			// Only the first item of the state that was read is compared with the listed lock
			// states.
			return kcaLockStates.Any(i => i == currentState.Item1);
		}

		/// <summary>
		/// Устанавливает блокировку от записи в ДОС базу данных
		/// </summary>
		public void SetDbBlock()
		{
			var serverLock = new ServerLockWrapper(ServiceLocator.Current.Resolve<SqlConnection>("Journals").ConnectionString);
			// Asks for a lock in the NetworkCreation state, on the same "Journals" connection that
			// ClearDbBlock resets.
			serverLock.TrySetDbLock(InternalLockState.NetworkCreation);
		}

		/// <summary>
		/// Создает связи с соседними сетями.
		/// </summary>
		protected override void CreateLinksWithNcc()
		{
			OnGetMessageFormConvertor(
				this,
				new MessageEventArgs(
					ConverterOperationType.General,
					null,
					null,
					ConverterMessageType.Information,
					Properties.Resources.OnLinksBetweenTsUSamiTrustedNetworks));

			// The repository is created without events, and changes are saved after each trusted
			// network is linked, not once at the end.
			using (var entityRepository = RepositoryFactory.CreateWithoutEvents())
			{
				var ownNetwork = LocalCache.GetOwnNetwork();
				var trustedNetworks = LocalCache.GetTrustedNetworks();
				foreach (var tn in trustedNetworks)
				{
					ownNetwork.LinkOwnNccToTrustedNetworkNcc(tn, entityRepository);
					entityRepository.Save();

					// вверх направленную связь создавать не нужно, т.к. в дайджестах указывается
					// только нижестоящие сети, т.е. доверенные, которые нам не доверяют, и мы не можем
					// их прописать, они выльются с локального узла
				}
			}
		}

		/// <summary>
		/// Инициализирует конверторы
		/// </summary>
		/// <param name="winNccConnectionString">Строка подключения к БД Winncc</param>
		/// <param name="licenseContainer">Контейнер лицензий</param>
		protected override void InitConvertors(string winNccConnectionString, ILicenseContainer licenseContainer)
		{
			// A single parser instance is shared by the input check, the license load and the
			// distributed-license step.
			var licParser = new LicenseRegFileParser();
			Register(new CheckInputStep(winNccConnectionString, DosNccPath, licParser));
			Register(new InitialStepConverter(winNccConnectionString, DosNccPath));
			Register(new LoadLicenseStepConverter(
					winNccConnectionString,
					licenseContainer,
					licParser,
					DosNccPath));

			Register(new TempDataLoadingStep(winNccConnectionString, DosNccPath, licenseContainer));

			Register(new LoadDistributedLicenseStepConverter(licenseContainer, licParser, winNccConnectionString));

			Register(new NetworksConverter(winNccConnectionString,
				WinNccConnection,
				licenseContainer,
				LocalCache));
			Register(new NetworkInteractionInformationConverter(
					winNccConnectionString,
					WinNccConnection,
					licenseContainer,
					LocalCache));
			Register(new NetworkGroupsConverter(
					winNccConnectionString,
					WinNccConnection,
					licenseContainer,
					LocalCache));
			Register(new CoordinatorsConverter(
					winNccConnectionString,
					WinNccConnection,
					licenseContainer,
					LocalCache));

			// Шлюзы и варианты межсетевого взаимодействия должны идти перед шагом связанным с сеансовыми ключами
			var importFilesDirectory = Path.Combine(new DirectoryInfo(DosNccPath).Parent.FullName,
					"Import");
			var exportFilesDirectory = Path.Combine(new DirectoryInfo(DosNccPath).Parent.FullName,
					"Export");
			// The gateway step receives both the import folder and the export folder, which were
			// derived above from the parent of the DB folder.
			Register(new GatewayConverter(
				winNccConnectionString,
				licenseContainer,
				LocalCache,
				importFilesDirectory, exportFilesDirectory));
			Register(new ChannelConverter(
					winNccConnectionString,
					WinNccConnection,
					licenseContainer,
					LocalCache));

			Register(new EndpointsConverter(winNccConnectionString,
				WinNccConnection,
				licenseContainer,
				LocalCache));

			Register(new TunnelsCountInfoConvertor(winNccConnectionString,
				WinNccConnection,
				licenseContainer,
				LocalCache));
			Register(new WorkstationsConverter(winNccConnectionString,
				WinNccConnection,
				licenseContainer,
				LocalCache));
			Register(new NetworkNodeNetworkGroupRegistrationConverter(winNccConnectionString,
				WinNccConnection,
				licenseContainer,
				LocalCache));
			Register(new UsersConverter(winNccConnectionString,
				WinNccConnection,
				licenseContainer,
				LocalCache));
			Register(new UserAliasConverter(winNccConnectionString,
				WinNccConnection,
				licenseContainer,
				LocalCache));
			Register(new UserCollectiveTypeConverter(
				winNccConnectionString,
				WinNccConnection,
				licenseContainer,
				LocalCache
				));
			Register(new DivisionConverter(winNccConnectionString,
				WinNccConnection,
				licenseContainer,
				LocalCache));
			Register(new CollectiveIdentifiersService(
				winNccConnectionString,
				licenseContainer,
				LocalCache));
			Register(new UsersWithNoCollectiveIdentifiersService(
				winNccConnectionString,
				licenseContainer,
				LocalCache));

			Register(new NetworkIdentifiersService(
				winNccConnectionString,
				licenseContainer,
				LocalCache));
			Register(new UserRegistrationOnNodeConverter(winNccConnectionString,
				WinNccConnection,
				licenseContainer,
				LocalCache));
			Register(new CrlDistributionListConverter(winNccConnectionString,
				WinNccConnection,
				licenseContainer,
				LocalCache));
			Register(new AllowedLinksConverter(winNccConnectionString,
				WinNccConnection,
				licenseContainer,
				LocalCache));
			Register(new DeniedLinksConverter(winNccConnectionString,
				WinNccConnection,
				licenseContainer,
				LocalCache));

			// файлы с настройками
			var ipLirStream = new MemoryStream();
			// Each settings file is copied whole into memory when the converters are built. A
			// missing file leaves an empty stream at position 0.
			string filePath = Path.Combine(DosNccPath, "ipliradr.doc");
			if (File.Exists(filePath))
			{
				using (var fileStream = File.OpenRead(filePath))
				{
					fileStream.CopyTo(ipLirStream);
					ipLirStream.Flush();
					ipLirStream.Position = 0;
				}
			}

			var extNetStream = new MemoryStream();
			filePath = Path.Combine(DosNccPath, "extnet.doc");
			if (File.Exists(filePath))
			{
				using (var fileStream = File.OpenRead(filePath))
				{
					fileStream.CopyTo(extNetStream);
					extNetStream.Flush();
					extNetStream.Position = 0;
				}
			}

			// IpLirConverter and TerminalSettingsConverter are handed the same ipLirStream
			// instance.
			Register(new IpLirConverter(winNccConnectionString, licenseContainer, LocalCache, ipLirStream));
			Register(new ExtNetConverter(winNccConnectionString, licenseContainer, LocalCache, extNetStream));

			Register(new AppTaskRegistrationConverter(winNccConnectionString,
				WinNccConnection,
				licenseContainer,
				LocalCache));

			Register(new TerminalSettingsConverter(winNccConnectionString,
					licenseContainer,
					LocalCache, ipLirStream));

			// The export and import-file steps receive the DB folder path, unlike the gateway
			// step, which was given the derived folders.
			Register(new ExportNetworkNodesStep(winNccConnectionString,
			licenseContainer,
			LocalCache,
			DosNccPath));

			Register(new LoadImportFilesStep(winNccConnectionString,
				licenseContainer,
				LocalCache,
				DosNccPath));

			// Recomputes the same Import folder that was passed to GatewayConverter.
			Register(new VariantsConverter(winNccConnectionString,
				licenseContainer,
				LocalCache,
				Path.Combine(new DirectoryInfo(DosNccPath).Parent.FullName, "Import")));
		}

		/// <summary>
		/// Defaults to Success. Errors are only logged and never thrown, so a failing audit write
		/// cannot replace the exception that Convert rethrows.
		/// </summary>
		private void LogDosNccConvertionEvent(AuditEventState auditEventState = AuditEventState.Success)
		{
			try
			{
				var licContainer = ServiceLocator.Current.Resolve<ILicenseContainer>();
				// The network number comes from the license container registered in the
				// constructor, once the license steps have filled it.
				var networkNumber = licContainer.LicenseInfo.NetworkInformation.NetworkNumber;
				using (var auditLogger = ServiceLocator.Current.Resolve<IAuditEventsLogger>())
				{
					auditLogger.CreateRecord(
						userLogin,
						AuditEventsLoggerConsts.OwnNetworkDescription,
						JournalHelper.GetNetworkIdentifier(networkNumber),
						DomainModel.Network,
						AuditEventType.DosNccConvertion,
						auditEventState);
				}
			}
			catch (Exception ex)
			{
				WinNccLogger.WriteError(ex, "Произошла ошибка при записи события о первичном развертывании сети", "Converter");
			}
		}

		private void ValidateDosNccPath(string dosNccPath)
		{
			// All four folders must exist: the root and its DB, IMPORT and EXPORT subfolders. The
			// check stops at the first one that is missing.
			bool result = Directory.Exists(dosNccPath) &&
				Directory.Exists(Path.Combine(dosNccPath, "DB")) &&
				Directory.Exists(Path.Combine(dosNccPath, "IMPORT")) &&
				Directory.Exists(Path.Combine(dosNccPath, "EXPORT"));
			if (!result)
			{
				throw new DosConverterException(Resources.ThereIsNoDosNccInSelectedFolderOrItsCorrupted);
			}
		}

		#endregion Private Methods
	}
}
