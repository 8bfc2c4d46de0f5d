/*
 * Builds the process-wide Unity container behind ServiceLocator.Current for one of three start
 * modes: the full server, a converter prototype, or a network-manager converter. The static
 * constructor first scans the assemblies that define the translator and action attributes and
 * caches the types it finds in two dictionaries. The Initialize methods then register connections,
 * repositories, entity id generation, translators, actions, state managers and services, and end
 * by reading the own network from the database. All three entry points share one isInitialized
 * flag and one lock, so only the first call that completes does any work and later calls of any
 * variant return at once. Deinitialize resets the locator and the flag so that setup can run
 * again.
 */
namespace Lantevan.WinNcc.ServerDependencies
{
	using System;
	using System.Collections.Generic;
	using System.Configuration;
	using System.Data.Entity.Core.EntityClient;
	using Stubs.SqlServer;
	using System.Linq;
	using System.Reflection;
	using Lantevan.WinNcc.Contracts.License;
	using Lantevan.WinNcc.Contracts.Settings;
	using Lantevan.WinNcc.Core;
	using Lantevan.WinNcc.Core.DictionaryAutoUpdate;
	using Lantevan.WinNcc.Core.Logging;
	using Lantevan.WinNcc.Directories;
	using Lantevan.WinNcc.Edm;
	using Lantevan.WinNcc.Edm.Connections;
	using Lantevan.WinNcc.Edm.EventDataManagement;
	using Lantevan.WinNcc.Edm.Journals;
	using Lantevan.WinNcc.Edm.NHibernate.Maps;
	using Lantevan.WinNcc.Edm.Repositories;
	using Lantevan.WinNcc.EntityTranslators;
	using Lantevan.WinNcc.Envelopes.EnvelopeBuilder;
	using Lantevan.WinNcc.EventHandling.Common;
	using Lantevan.WinNcc.Journals;
	using Lantevan.WinNcc.Journals.AuditLogging;
	using Lantevan.WinNcc.Licensing;
	using Lantevan.WinNcc.Pipelines;
	using Lantevan.WinNcc.ServiceLocation;
	using Lantevan.WinNcc.ServerAuthentication;
	using Lantevan.WinNcc.Workflow;
	using Lantevan.WinNcc.Workflow.ConflictManagement;
	using Lantevan.WinNcc.Workflow.LicenseManager;
	using Unity;
	using Unity.Lifetime;
	using Unity.Injection;
	using Wrappers;

	public static class ServiceLocatorManager
	{
		/// <summary>
		/// Maps a key taken from ModificationActionAttribute.ToString() to the action type. The
		/// static constructor fills it once and ConfigureActions reads it.
		/// </summary>
		private static readonly IDictionary<string, Type> ActionTypes = new Dictionary<string, Type>();
		private static readonly object SyncObject = new object();
		/// <summary>
		/// Maps the short type names of both DTO and entity classes to the translator type, so each
		/// translator appears under two keys.
		/// </summary>
		private static readonly IDictionary<string, Type> TranslatorTypes = new Dictionary<string, Type>();

		/// <summary>
		/// Set only as the last step of a successful setup. A call that throws midway leaves it
		/// false, and the next call starts over on top of whatever was already registered.
		/// </summary>
		private static bool isInitialized;

        /// <summary>
        /// Runs once, before the first use of any member. Dictionary.Add throws on a repeated key,
        /// which would surface as a TypeInitializationException and leave the whole class unusable.
        /// </summary>
        static ServiceLocatorManager()
		{
			LoadTranslatorsTypes();
			LoadActionTypes();
		}

		/// <summary>
		/// Order matters here. ProcessConnectionString registers the connection factory and
		/// IEntityRepository and returns the factory that SessionFactory needs.
		/// RegisterOwnNetworkNumber runs last because it already queries the database.
		/// </summary>
		public static void Initialize(string connectionString, string journalsConnectionString)
		{
			// Lock-free fast path. The check is repeated inside the lock so that two threads
			// arriving together do not both register.
			if (isInitialized)
			{
				return;
			}

			lock (SyncObject)
			{
				if (!isInitialized)
				{
					var connectionFactory = ProcessConnectionString(connectionString, journalsConnectionString);
					ServiceLocator.Current.RegisterType<IMainEventListener, MainEventListener>();
					SessionFactory.Initialize(connectionFactory);
					ConfigureTranslators();
					ConfigureActions();
					ConfigureLicenseController();
					LoadStateManages();
					ConfigureStatisticsController();

					// ContainerControlledLifetimeManager keeps one instance for the life of the
					// container. Registrations without a manager give a new instance on every
					// resolve.
					ServiceLocator.Current
						.RegisterType<ICancellationManager, CancellationManager>(new ContainerControlledLifetimeManager());
					ServiceLocator.Current.RegisterType<INodeInformationService, DatabaseNodeInformationService>();
					// PerThreadLifetimeManager gives each thread its own cache instance, so cached
					// events are not shared across threads.
					ServiceLocator.Current.RegisterType<IEventsCache, EventsCache>(new PerThreadLifetimeManager());
					ServiceLocator.Current.RegisterType<DirectoriesManagerFactory, DirectoriesManagerFactory>();
					ServiceLocator.Current.RegisterType<ISettingsManager, ServerSettingsManager>();
					ServiceLocator.Current.RegisterType<IEnvelopeWrapper, EnvelopeWrapperBase>();
					ServiceLocator.Current.RegisterType<IEnvelopeBuilder, EnvelopeBuilderBase>();
					ServiceLocator.Current.RegisterType<IInstallationDateHelper, ServerInstallationDateHelper>();
					ServiceLocator.Current.RegisterType<LicenseRegFileParser, LicenseRegFileParser>();
					ServiceLocator.Current.RegisterType<ILicenseGenerator, RegLicenseGenerator>();
					ServiceLocator.Current.RegisterType<IEnvelopeLogger, EnvelopeLogger>();
					ServiceLocator.Current.RegisterType<IConflictManager, ConflictManager>();
					ServiceLocator.Current.RegisterType<IAuditEventsLogger, AuditEventsLogger>();
					ServiceLocator.Current.RegisterType<IJournalRequestProcessor, EnvelopeJournalRequestProcessor>();
					// Named registration next to the unnamed default above. Resolving
					// IJournalRequestProcessor without a name yields the envelope processor, and
					// resolving it with "Audit" yields the audit processor.
					ServiceLocator.Current.RegisterType<IJournalRequestProcessor, AuditJournalRequestProcesssor>("Audit");
					ServiceLocator.Current.RegisterType<IRequestInfo, WcfRequestInfo>();
					// Resolve<LicenseContainer> must get the same instance (Unity 5 keys lifetimes by the registered type).
					ServiceLocator.Current.RegisterType<LicenseContainer>(new ContainerControlledLifetimeManager());
					ServiceLocator.Current.RegisterType<ILicenseContainer, LicenseContainer>(
						new ContainerControlledLifetimeManager());
					ServiceLocator.Current.RegisterType<IUserSessionManager, UserSessionManager>(
						new ContainerControlledLifetimeManager());
					ServiceLocator.Current.RegisterType<ISecurityUserProcessor, SecurityUserProcessor>(
						new ContainerControlledLifetimeManager());
					ServiceLocator.Current.RegisterType<ITimeServer, TimeServer>(
						new ContainerControlledLifetimeManager());
					ServiceLocator.Current.RegisterType<NccNodeCache>(new ContainerControlledLifetimeManager());
					ServiceLocator.Current.RegisterType<INetworkGroupFactory, NetworkGroupFactory>();
					ServiceLocator.Current.RegisterType<IInnerNetworkIdentifierProvider, InnerNetworkIdentifierProvider>();
					// Values are read from app config once, here, and registered as a single ready
					// instance shared by every consumer.
					var autoUpdateSettings = GetAutoUpdateSettings();
					ServiceLocator.Current.RegisterInstance<DictionaryKeysAutoUpdateServiceSettings>(autoUpdateSettings, new ContainerControlledLifetimeManager());
					
					// получение типов правил для проведения и загрузка их в сервис-локатор.
					ServiceLocatorExtensionForAppliedTaskValidationRule.LoadAppliedTaskValidationRules(ServiceLocator.Current);
					RegisterOwnNetworkNumber();
					isInitialized = true;
				}
			}
		}

		/// <summary>
		/// Lighter setup for the converter prototype. FakeMainEventListener replaces the real
		/// listener, translators, actions and statistics are not configured, and state managers
		/// resolve to an empty set. It shares isInitialized with the other entry points, so
		/// whichever runs first decides what the container holds.
		/// </summary>
		public static void InitializeConverterPrototype(string connectionString, string journalsConnectionString)
		{
			if (isInitialized)
			{
				return;
			}

			lock (SyncObject)
			{
				if (!isInitialized)
				{
					var connectionFactory = ProcessConnectionString(connectionString, journalsConnectionString);
					ServiceLocator.Current.RegisterType<IMainEventListener, FakeMainEventListener>();
					SessionFactory.Initialize(connectionFactory);
					ConfigureLicenseController();
					{
						LoadStateManagesForConvertor();
					}

					ServiceLocator.Current.RegisterType<IEventsCache, EventsCache>(new PerThreadLifetimeManager());
					ServiceLocator.Current.RegisterType<IAuditEventsLogger, AuditEventsLogger>();
					ServiceLocator.Current.RegisterType<ILicenseContainer, LicenseContainer>(
						new ContainerControlledLifetimeManager());
					ServiceLocator.Current.RegisterType<IUserSessionManager, UserSessionManager>(
						new ContainerControlledLifetimeManager());
					ServiceLocator.Current.RegisterType<ISecurityUserProcessor, SecurityUserProcessor>(
						new ContainerControlledLifetimeManager());
					ServiceLocator.Current.RegisterType<ITimeServer, TimeServer>(
						new ContainerControlledLifetimeManager());
					ServiceLocator.Current.RegisterType<INetworkGroupFactory, NetworkGroupFactory>();
					ServiceLocator.Current.RegisterType<IInnerNetworkIdentifierProvider, InnerNetworkIdentifierProvider>();

					// получение типов правил для проведения и загрузка их в сервис-локатор.
					ServiceLocatorExtensionForAppliedTaskValidationRule.LoadAppliedTaskValidationRules(ServiceLocator.Current);
					RegisterOwnNetworkNumber();
					isInitialized = true;
				}
			}
		}

		/// <summary>
		/// Setup for the network-manager converter from a single database connection string. No
		/// journal connections or journal repository are registered, nor IMainEventListener or
		/// ITimeServer. SessionFactory is initialized inside
		/// ProcessConnectionStringForNetworkManagerConverter.
		/// </summary>
		public static void InitializeNetworkManagerConverter(string connectionString)
		{
			if (isInitialized)
			{
				return;
			}

			lock (SyncObject)
			{
				if (!isInitialized)
				{
					ProcessConnectionStringForNetworkManagerConverter(connectionString);
					ConfigureLicenseController();
					{
						LoadStateManages();
					}
					ServiceLocator.Current.RegisterType<IEventsCache, EventsCache>(new PerThreadLifetimeManager());
					ServiceLocator.Current.RegisterType<IAuditEventsLogger, AuditEventsLogger>();
					ServiceLocator.Current.RegisterType<ILicenseContainer, LicenseContainer>(
						new ContainerControlledLifetimeManager());
					ServiceLocator.Current.RegisterType<IUserSessionManager, UserSessionManager>(
						new ContainerControlledLifetimeManager());
					ServiceLocator.Current.RegisterType<ISecurityUserProcessor, SecurityUserProcessor>(
						new ContainerControlledLifetimeManager());
					ServiceLocator.Current.RegisterType<INetworkGroupFactory, NetworkGroupFactory>();
					ServiceLocator.Current.RegisterType<IInnerNetworkIdentifierProvider, InnerNetworkIdentifierProvider>();
					ServiceLocatorExtensionForAppliedTaskValidationRule.LoadAppliedTaskValidationRules(ServiceLocator.Current);
					RegisterOwnNetworkNumber();
					isInitialized = true;
				}
			}
		}

		/// <summary>
		/// Clears the flag after ServiceLocator.Reinitialize, so the next call to any Initialize
		/// variant performs the full registration again.
		/// </summary>
		internal static void Deinitialize()
		{
			ServiceLocator.Reinitialize();
			isInitialized = false;
		}

		/// <summary>
		/// Registers every cached action type as a named IAction, so code can resolve a specific
		/// action by its attribute key.
		/// </summary>
		private static void ConfigureActions()
		{
			foreach (var action in ActionTypes)
			{
				ServiceLocator.Current.RegisterType(typeof(IAction), action.Value, action.Key);
			}
		}

		/// <summary>
		/// Maps each entity type to its table name for id generation. Every Register call comes
		/// before Initialize, which then receives the connection factory.
		/// </summary>
		private static void ConfigureEntityIdGenerator(ConnectionFactory connectionFactory)
		{
			EntityIdGenerator.Register<SystemUser>("[Aux].[SystemUser]");
			EntityIdGenerator.Register<NetworkObject>("[Ncc].[NetworkObject]");
			EntityIdGenerator.Register<AppliedTaskRegistration>("[Ncc].[NetworkNode_AppliedTask]");
			EntityIdGenerator.Register<AppliedTaskRegistrationProperty>("[Ncc].[AppliedTaskRegistrationProperty]");
			EntityIdGenerator.Register<CertificateFile>("[Exc].[CertificateFile]");
			EntityIdGenerator.Register<Collective>("[Ncc].[Collective]");
			EntityIdGenerator.Register<CommonNetworkDictionary>("[Ncc].[CommonDictionary]");
			EntityIdGenerator.Register<ConfigSettings>("[Ncc].[ConfigSettings]");
			EntityIdGenerator.Register<Conflict>("[Ncc].[Conflict]");
			EntityIdGenerator.Register<DnsName>("[Ncc].[DnsName]");
			EntityIdGenerator.Register<Envelope>("[Ncc].[Envelope]");
			EntityIdGenerator.Register<NetworkGroupNodeLink>("[Ncc].[NetworkGroup_NetworkNode_Link]");
			EntityIdGenerator.Register<NetworkGroupsLink>("[Ncc].[NetworkGroup_NetworkGroup_Link]");
			EntityIdGenerator.Register<NetworkDictionary>("[Ncc].[Dictionary]");
			EntityIdGenerator.Register<ImportFile>("[Ncc].[ImportFile]");
			EntityIdGenerator.Register<ImportContent>("[Ncc].[ImportContent]");
			EntityIdGenerator.Register<FirewallSettings>("[Ncc].[FirewallSettings]");
			EntityIdGenerator.Register<Network>("[Ncc].[Network]");
			EntityIdGenerator.Register<NetworkNodeEnvelope>("[Ncc].[NetworkNode_Envelope]");
			EntityIdGenerator.Register<OwnIPAddress>("[Ncc].[OwnIPAddress]");
			EntityIdGenerator.Register<NetworkNodesLink>("[Ncc].[NetworkNode_NetworkNode]");
			EntityIdGenerator.Register<RplRequest>("[Ncc].[RplRequest]");
			EntityIdGenerator.Register<TemplateContainer>("[Ncc].[TemplateContainer]");
			EntityIdGenerator.Register<TunnelIPRange>("[Ncc].[TunnelIPRange]");
			EntityIdGenerator.Register<UserAlias>("[Ncc].[UserAlias]");
			EntityIdGenerator.Register<SoftwareUpdate>("[Ncc].[SoftwareUpdate]");
			EntityIdGenerator.Register<UserDivisionLink>("[Ncc].[User_Division_Link]");
			EntityIdGenerator.Register<UserDivisionRegistration>("[Ncc].[User_Division_Registration]");
			EntityIdGenerator.Register<UsersLink>("[Ncc].[User_User_Link]");
			EntityIdGenerator.Register<Edm.NHibernate.DnsWinsAddress>("[Ncc].[DnsWinsAddress]");
			EntityIdGenerator.Register<DnsSegment>("[Ncc].[DnsSegment]");
			EntityIdGenerator.Register<DnsZone>("[Ncc].[DnsZone]");
			EntityIdGenerator.Register<FreeNodeIdentifier>("[Ncc].[FreeNodeIdentifier]");
			EntityIdGenerator.Register<FreeUserIdentifier>("[Ncc].[FreeUserIdentifier]");
			EntityIdGenerator.Register<FreeCollectiveType>("[Ncc].[FreeCollectiveType]");
			EntityIdGenerator.Register<ForbiddenCollective>("[Ncc].[ForbiddenCollective]");
			EntityIdGenerator.Initialize(connectionFactory);
		}

		/// <summary>
		/// Journal data contexts are built from the journalConnectionString exactly as the caller
		/// passed it, not from a string derived by ConnectionBuilder. PerResolveLifetimeManager
		/// shares one instance within a single resolve graph, so a repository and its dependencies
		/// resolved together use the same data context.
		/// </summary>
		private static void ConfigureJournalRepository(string connectionString)
		{
			var serviceLocator = ServiceLocator.Current;
			serviceLocator.RegisterType<IJournalDataContext, JournalDataContext>(
				new PerResolveLifetimeManager(), new InjectionConstructor(connectionString));
			serviceLocator.RegisterType<IJournalRepository, JournalRepository>(new PerResolveLifetimeManager());
			// In Unity, a second registration with the same interface and no name replaces the
			// earlier one. The effective JournalRepository therefore gets its IJournalDataContext
			// injected from the registration above.
			serviceLocator.RegisterType<IJournalRepository, JournalRepository>(
				new PerResolveLifetimeManager(), new InjectionConstructor(new ResolvedParameter<IJournalDataContext>()));
		}

		private static void ConfigureLicenseController()
		{
			// Each resolve creates a fresh LicenseLoader, which is reused only within that one
			// object graph.
			ServiceLocator.Current.RegisterType<LicenseLoader, LicenseLoader>(new PerResolveLifetimeManager());
		}

		private static void ConfigureRepository()
		{
			var serviceLocator = ServiceLocator.Current;
			// RegisterOwnNetworkNumber resolves this registration and disposes the instance it
			// gets.
			serviceLocator.RegisterType<IEntityRepository, EntityRepository>(new PerResolveLifetimeManager());
		}

		private static void ConfigureStatisticsController()
		{
			// Exact, case-sensitive match: only the value "True" enables real statistics, while a
			// missing key or "true" yields the empty controller. Either way one shared instance is
			// registered, so consumers always resolve some controller.
			if (ConfigurationManager.AppSettings["EnableStatisctics"] == "True")
			{
				ServiceLocator.Current.RegisterInstance<IStatisticsController<StatisticsKeyForNccService>>(
					new StatisticsController<NccStatisticsRow, StatisticsKeyForNccService>(),
					new ContainerControlledLifetimeManager());
			}
			else
			{
				ServiceLocator.Current.RegisterInstance<IStatisticsController<StatisticsKeyForNccService>>(
					new EmptyStatisticsController<NccStatisticsRow, StatisticsKeyForNccService>(),
					new ContainerControlledLifetimeManager());
			}
		}

		/// <summary>
		/// Each cached entry is registered by name against the first interface it implements.
		/// IBaseTranslator wins when a type implements both, and a type implementing neither is
		/// skipped without error. Because TranslatorTypes holds both names, a translator whose
		/// attribute names Foo and FooDto resolves as "Foo" and as "FooDto".
		/// </summary>
		private static void ConfigureTranslators()
		{
			var baseTranslators = new List<string>();
			var baseTranslators2 = new List<string>();
			foreach (var translator in TranslatorTypes)
			{
				if (typeof(IBaseTranslator).IsAssignableFrom(translator.Value))
				{
					ServiceLocator.Current.RegisterType(typeof(IBaseTranslator), translator.Value, translator.Key);
					baseTranslators.Add(translator.Key);
				} else if (typeof(IBaseTranslator2).IsAssignableFrom(translator.Value))
				{
					ServiceLocator.Current.RegisterType(typeof (IBaseTranslator2), translator.Value, translator.Key);
					baseTranslators2.Add(translator.Key);
				}
			}
		}

		/// <summary>
		/// Reads three raw string values from appSettings and passes them to the settings object's
		/// setters; a missing key is passed on as null. The result is logged under the
		/// Infrastructure category before it is returned.
		/// </summary>
		private static DictionaryKeysAutoUpdateServiceSettings GetAutoUpdateSettings()
		{
			var settings = new DictionaryKeysAutoUpdateServiceSettings();
			var modeString = ConfigurationManager.AppSettings["AutoUpdateMode"];
			var sendTimeOut = ConfigurationManager.AppSettings["SendTimeout"];
			var dictionaryTimeout = ConfigurationManager.AppSettings["DictionaryTimeout"];
			settings.SetMode(modeString);
			settings.SetDictionaryTimeout(dictionaryTimeout);
			settings.SetSendTimeout(sendTimeOut);
			WinNccLogger.WriteInformation(
				string.Format("DictionaryKeysAutoUpdateService settings {0}", settings), "Infrastructure");
		    return settings;
		}

		/// <summary>
		/// Searches only the assembly that defines the given attribute, and only its exported types
		/// that carry the attribute directly (inherit is false). Types in other assemblies, or ones
		/// inheriting the attribute from a base class, are not found.
		/// </summary>
		private static IEnumerable<Type> GetTypes(Type attribute)
		{
			var pipelinesAssembly = Assembly.GetAssembly(attribute);
			return pipelinesAssembly.GetExportedTypes().Where(type => type.IsDefined(attribute, false));
		}

		/// <summary>
		/// Each attribute on a type adds one entry keyed by its ToString(). A type with several
		/// attributes is stored several times, and two attributes that give the same string make
		/// Add throw.
		/// </summary>
		private static void LoadActionTypes()
		{
			var actions = GetTypes(typeof(ModificationActionAttribute));
			foreach (var type in actions)
			{
				var actionAttributes = type.GetCustomAttributes(typeof(ModificationActionAttribute), false)
					.Select(item => (ModificationActionAttribute)item);
				foreach (var attribute in actionAttributes)
				{
					ActionTypes.Add(attribute.ToString(), type);
				}
			}
		}

		/// <summary>
		/// No lifetime manager is given, so the factory runs on each resolve. Every consumer gets a
		/// new array of new managers, in this order.
		/// </summary>
		private static void LoadStateManages()
		{
			ServiceLocator.Current.RegisterType<IEnumerable<IStateManager2>>(
				new InjectionFactory(
					container => new StateManagerBase2[] {
						new KeyInfoStateManager2 (), 
                        new NetworkExportStatusManager2(), 
                        new AppliedTaskStateManager2()
					}));
		}

		/// <summary>
		/// Registers a factory that returns an empty array, so converter code resolving the state
		/// managers receives an empty sequence.
		/// </summary>
		private static void LoadStateManagesForConvertor()
		{
			ServiceLocator.Current.RegisterType<IEnumerable<IStateManager2>>(
				new InjectionFactory(
					container => new StateManagerBase2[] {
					}));
		}

		/// <summary>
		/// Each TranslatorAttribute adds two keys: the short Name of its DTO type and the short
		/// Name of its entity type. Add throws if the two names match, or if another translator
		/// already used either name, even from a different namespace.
		/// </summary>
		private static void LoadTranslatorsTypes()
		{
			var translators = GetTypes(typeof(TranslatorAttribute));
			foreach (var type in translators)
			{
				var translatorAttributes = type.GetCustomAttributes(typeof(TranslatorAttribute), false)
					.Cast<TranslatorAttribute>();
				foreach (var attribute in translatorAttributes)
				{
					TranslatorTypes.Add(attribute.DtoType.Name, type);
					TranslatorTypes.Add(attribute.EntityType.Name, type);
				}
			}
		}

		/// <summary>
		/// Создает объект ConnectionFactory и на основе него регистрирует SqlConnection, EntityConnection,
		/// а также конфигурирует репозиторий и генератор ID сущностей.
		/// </summary>
		/// <param name="connectionString"></param>
		/// <param name="journalConnectionString"></param>
		/// <returns></returns>
		private static ConnectionFactory ProcessConnectionString(string connectionString, string journalConnectionString)
		{
			// ConnectionBuilder derives four strings, a database string and an entity-connection
			// string for both the main and the journals databases.
			var builder = new ConnectionBuilder(connectionString, journalConnectionString);
			var connectionFactory = new ConnectionFactory(builder.DataBaseConnectionString);
			ServiceLocator.Current.RegisterInstance(connectionFactory, new ContainerControlledLifetimeManager());
			// The unnamed registrations serve the main database and the "Journals"-named ones
			// below serve the journals database. No lifetime manager is given, so each resolve
			// constructs a new connection that the container does not keep.
			ServiceLocator.Current.RegisterType<SqlConnection>(
				new InjectionConstructor(builder.DataBaseConnectionString));
			ServiceLocator.Current.RegisterType<EntityConnection>(
				new InjectionConstructor(builder.EntityConnectionString));
			ServiceLocator.Current.RegisterType<SqlConnection>("Journals",
			                                                   new InjectionConstructor(builder.JournalsDataBaseConnectionString));
			ServiceLocator.Current.RegisterType<EntityConnection>("Journals",
																  new InjectionConstructor(builder.JournalsEntityConnectionString));
			ConfigureEntityIdGenerator(connectionFactory);
			ConfigureRepository();
			// Passes the caller's journal string unchanged rather than
			// builder.JournalsDataBaseConnectionString.
			ConfigureJournalRepository(journalConnectionString);
			return connectionFactory;
		}

		private static void ProcessConnectionStringForNetworkManagerConverter(string connectionString)
		{
			// The journal string is null here, so only the main-database properties of the builder
			// are used afterwards.
			var builder = new ConnectionBuilder(connectionString, null);
			var connectionFactory = new ConnectionFactory(builder.DataBaseConnectionString);
			ServiceLocator.Current.RegisterInstance(connectionFactory, new ContainerControlledLifetimeManager());
			ConfigureEntityIdGenerator(connectionFactory);
			// In this mode SessionFactory is initialized here, not by the calling method.
			SessionFactory.Initialize(connectionFactory);
			ServiceLocator.Current.RegisterType<SqlConnection>(
				new InjectionConstructor(builder.DataBaseConnectionString));
			ServiceLocator.Current.RegisterType<EntityConnection>(
				new InjectionConstructor(builder.EntityConnectionString));
			ConfigureRepository();
		}

		/// <summary>
		///Регистрация номера собственной сети.
		/// </summary>
		private static void RegisterOwnNetworkNumber()
		{
			// The repository is disposed on leaving the block. This step needs the
			// IEntityRepository registration and a reachable database, so it can only run after
			// ConfigureRepository.
			using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
			{
				var ownNetwork = repository.GetOwnNetwork();
				// When the database has no own network, nothing is registered under
				// "OwnNetworkNumber".
				if (ownNetwork != null)
				{
					// Registered under that name with the compile-time type of Number, so
					// consumers must resolve that same type and name.
					ServiceLocator.Current.RegisterInstance("OwnNetworkNumber", ownNetwork.Number);
				}
			}
		}
	}
}
