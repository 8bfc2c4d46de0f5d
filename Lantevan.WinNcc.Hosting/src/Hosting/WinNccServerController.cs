/*
 * Brings the WinNcc server up and down. The #define here keeps the Conditional CheckIntegrity call
 * in Start. Start runs in a fixed order: it tests the journal database connection, checks the
 * program files and creates the shared ServerStateService. It then registers dependencies in the
 * service locator, upgrades license content and the database, and opens WCF hosts on tcp and
 * named-pipe endpoints. Last, it launches the background monitoring and cleaning services and the
 * dictionary keys auto-update. Every successfully opened host is kept in hosts, so Dispose can
 * close them and release the background services. Stop publishes a service-stopped event before
 * disposing, and a full disk calls Stop and then raises OnDiskFull.
 */
#define CheckIntegrity

namespace Lantevan.WinNcc.Hosting
{
    #region using

    using System;
    using System.Configuration;
    using System.Diagnostics;
    using System.Linq;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;

    using Lantevan.WinNcc.Communication.Hosting.Properties;
    using Lantevan.WinNcc.Communication.Server;
    using Lantevan.WinNcc.Communication.Server.Pipelines;
    using Lantevan.WinNcc.Communication.Server.Pipelines.Packages;
    using Lantevan.WinNcc.Communication.Server.Services.DictionaryKeysAutoUpdate;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Core.DictionaryAutoUpdate;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.EventHandling.Server;
    using Lantevan.WinNcc.Exceptions;
    using Lantevan.WinNcc.Server;
    using Lantevan.WinNcc.ServerDependencies;
    using Lantevan.WinNcc.ServerAuthentication;
    using Lantevan.WinNcc.ServiceLocation;
    using Lantevan.WinNcc.Workflow.LicenseManager;

    using Unity;
    using Unity.Lifetime;

    using ServiceLocator = Lantevan.WinNcc.ServiceLocation.ServiceLocator;

    using System.Collections.ObjectModel;
    using Stubs.SqlServer;
    using SqlConnectionStringBuilder = System.Data.SqlClient.SqlConnectionStringBuilder;

    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.Interfaces;
    using Lantevan.WinNcc.Edm.NHibernate.Utils;

    #endregion

    public class WinNccServerController : IDisposable
    {
        #region Constants

        /// <summary>
        /// Name of the main context connection string in the configuration; it is passed to
        /// ServiceLocatorManager.Initialize and to the CRL monitoring service.
        /// </summary>
        private const string ConnectionStringSectionName = "WinNccContext";

        /// <summary>
        /// Name of the journal connection string; it is used for the startup connection test,
        /// ServiceLocatorManager.Initialize and the block monitoring service.
        /// </summary>
        private const string JournalConnectionStringSectionName = "JournalDataContext";

        /// <summary>
        /// Seconds, because it is assigned to SqlConnectionStringBuilder.ConnectTimeout, whose unit
        /// is seconds.
        /// </summary>
        private const int TimeoutForTestingConnection = 30;

        #endregion

        #region Fields

        /// <summary>
        /// Set once by the constructor. When true, PublishService adds
        /// AuthenticationEndpointBehavior to each non-named-pipe endpoint of every published host
        /// except the authentication service's own.
        /// </summary>
        private readonly bool useAuthenticationEndpointBehavior;

        /// <summary>
        /// The background service fields stay null until Start reaches their creation, so Abort and
        /// Dispose check each one for null and still work after a Start that failed partway.
        /// </summary>
        private AuditJournalCleanerService auditCleanerService;

        private BlockMonitoringService blockMonitoringService;

        private CrlMonitoringService crlMonitoringService;

        private PreviousCoordinatorCleanService coordinatorCleanService;

        private EnvelopeJournalCleanerService envelopeCleanerService;

        private DiskFreeSpaceMonitoringService freeSpaceMonitoringService;

        private KeyInfoMonitoringService keyInfoMonitoringService;

        private LicenseMonitoringService licenseMonitoringService;

        private ServerStateService serverStateService;

        #endregion

        #region Events

        // ReSharper disable once UnusedMember.Global
        public event Action OnDiskFull;

        #endregion

        #region Properties
        /// <summary>
        /// Created with the controller rather than in Start, so Abort and Dispose can call Stop or
        /// Dispose on it even when Start never ran.
        /// </summary>
        private readonly DictionaryKeysAutoUpdateService autoUpdateService = new DictionaryKeysAutoUpdateService();
        /// <summary>
        /// Resolved when the controller is constructed, so IServiceConfigurator must already be
        /// registered in ServiceLocator.Current at that point; InitializeDependencies does not
        /// register it.
        /// </summary>
        private readonly IServiceConfigurator configurator = ServiceLocator.Current.Resolve<IServiceConfigurator>();
        /// <summary>
        /// Holds only hosts whose Open succeeded, because PublishService and the connection service
        /// code add a host after Open returns.
        /// </summary>
        private readonly Collection<ServiceHost> hosts = new Collection<ServiceHost>();

        #endregion

        #region Public members

        public WinNccServerController(bool useAuthenticationEndpointBehavior = true)
        {
            this.useAuthenticationEndpointBehavior = useAuthenticationEndpointBehavior;
        }

        /// <summary>
        /// Abort  all services.
        /// </summary>
        public void Abort()
        {
            // Abort tears each host down at once instead of closing it gracefully. Of the
            // background services it disposes the key info and license monitors, then stops the
            // auto-update service.
            foreach (var service in this.hosts)
            {
                service.Abort();
                WinNccLogger.WriteInformation(service.Description.Name + " aborted.", "Infrastructure");
            }

            if (this.keyInfoMonitoringService != null)
            {
                this.keyInfoMonitoringService.Dispose();
            }

            if (this.licenseMonitoringService != null)
            {
                this.licenseMonitoringService.Dispose();
            }

            autoUpdateService.Stop();
        }

        /// <summary>
        /// Dispose needed members.
        /// </summary>
        public void Dispose()
        {
            // Each host gets one second to close. A failure or timeout is logged and the loop goes
            // on, so later hosts and all background services are still released.
            foreach (var service in this.hosts)
            {
                var serviceName = service.Description.Name;
                WinNccLogger.WriteInformation(serviceName + " start close.", "Infrastructure");
                try
                {
                    service.Close(TimeSpan.FromSeconds(1));
                    WinNccLogger.WriteInformation(serviceName + " closed.", "Infrastructure");
                }
                catch (Exception ex)
                {
                    WinNccLogger.WriteError(ex, "Infrastructure");
                }
            }

            if (this.keyInfoMonitoringService != null)
            {
                this.keyInfoMonitoringService.Dispose();
            }

            if (this.licenseMonitoringService != null)
            {
                this.licenseMonitoringService.Dispose();
            }

            if (this.envelopeCleanerService != null)
            {
                this.envelopeCleanerService.Dispose();
            }

            if (this.auditCleanerService != null)
            {
                this.auditCleanerService.Dispose();
            }

            if (this.blockMonitoringService != null)
            {
                this.blockMonitoringService.Dispose();
            }

            if (this.crlMonitoringService != null)
            {
                this.crlMonitoringService.Dispose();
            }

            if (this.freeSpaceMonitoringService != null)
            {
                this.freeSpaceMonitoringService.Dispose();
            }

            if (this.coordinatorCleanService != null)
            {
                this.coordinatorCleanService.Dispose();
            }

            // Disposed last, whether or not Start got as far as starting it.
            autoUpdateService.Dispose();
        }

        /// <summary>
        /// Start all services.
        /// </summary>
        public void Start()
        {
            // Logs the executing assembly version first, so every start attempt is identified in
            // the log even if a later step throws.
            WinNccLogger.WriteInformation(
                string.Format(
                    "Версия сервиса: {0}", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version),
                "Infrastructure");

            // An exception from this connection test leaves Start before any service locator
            // registration, database update or host opening takes place.
            TestDatabaseConnection();

            // Because of the Conditional attribute, this call exists only while the CheckIntegrity
            // symbol is defined, as the #define at the top does.
            CheckIntegrity();

            // Must exist before InitializeDependencies, which registers this very instance as
            // IServerStateService, and before UpdateDbVersion, which raises and clears a database
            // block through it.
            this.serverStateService = new ServerStateService();

			serverStateService.ResetDbLockState();

            // Must precede the license, culture, database version and start-state steps, because
            // each of them resolves types from the service locator this call fills.
            InitializeDependencies();

            UpdateLicenseFormatIfNeeded();

            // Failures here are only logged, so the server keeps its current culture and startup
            // continues.
            SetDefaultCulture();

            UpdateDbVersion();

            // Any exception from the start helper propagates and stops Start before any host is
            // opened.
            this.CheckDbStateBeforeStart();

            // ServiceHost built from an instance hosts that single object, so every call reaches
            // the same serverStateService the rest of the server resolves from the locator.
            var serverStateServiceHost = new ServiceHost(this.serverStateService);
            serverStateServiceHost.AddServiceEndpoint(
                typeof(IServerStateService), this.configurator.Bindings["NetTcpBinding_INetworkManagementService"], this.configurator.GetAdress("ServerStateService_tcp"));
            serverStateServiceHost.AddServiceEndpoint(
                typeof(IServerStateService), this.configurator.Bindings["NetNamedPipeBinding_INetworkManagementService"], this.configurator.GetAdress("ServerStateService_pipe"));

            PublishService(serverStateServiceHost);
            
            // Hosts built from a type let WCF create service instances per its instancing
            // settings. The modification, network interaction and authentication hosts get only a
            // tcp endpoint, the others tcp and named pipe.
            var dataServiceHost = new ServiceHost(typeof(DataService));
            dataServiceHost.AddServiceEndpoint(
                typeof(IDataService), this.configurator.Bindings["NetTcpBinding_INetworkManagementService"], this.configurator.GetAdress("DataService_tcp"));
            dataServiceHost.AddServiceEndpoint(
                typeof(IDataService), this.configurator.Bindings["NetNamedPipeBinding_INetworkManagementService"], this.configurator.GetAdress("DataService_pipe"));

            PublishService(dataServiceHost);

            var modificationServiceHost = new ServiceHost(typeof(ModificationService));
            modificationServiceHost.AddServiceEndpoint(
                typeof(IModificationService), this.configurator.Bindings["NetTcpBinding_INetworkManagementService"], this.configurator.GetAdress("ModificationService_tcp"));

            PublishService(modificationServiceHost);

            var networkIteractionServiceHost = new ServiceHost(typeof(NetworkInteractionService));
            networkIteractionServiceHost.AddServiceEndpoint(
                typeof(INetworkInteractionService), this.configurator.Bindings["NetTcpBinding_INetworkManagementService"], this.configurator.GetAdress("NetworkInteractionService_tcp"));

            PublishService(networkIteractionServiceHost);

            var fileTransferServiceHost = new ServiceHost(typeof(FileTransferService));
            fileTransferServiceHost.AddServiceEndpoint(
                typeof(IFileTransferService), this.configurator.Bindings["NetTcpBinding_IFileTransferService"], this.configurator.GetAdress("FileTransferService_tcp"));
            fileTransferServiceHost.AddServiceEndpoint(
                typeof(IFileTransferService), this.configurator.Bindings["NetNamedPipeBinding_IFileTransferService"], this.configurator.GetAdress("FileTransferService_pipe"));

            PublishService(fileTransferServiceHost);

            var authenticationServiceHost = new ServiceHost(typeof(AuthenficationService));
            authenticationServiceHost.AddServiceEndpoint(
                typeof(IAuthenficationService), this.configurator.Bindings["NetTcpBinding_INetworkManagementService"], this.configurator.GetAdress("AuthenficationService_tcp"));

            PublishService(authenticationServiceHost);

            // Takes the same SingletonEventPublisher that Stop raises the stopped event on and
            // that the block monitoring service receives.
            var notificationServiceHost = new NotificationServiceHost(SingletonEventPublisher.Instance);
            notificationServiceHost.AddServiceEndpoint(
                typeof(INotificationService), this.configurator.Bindings["NetTcpBinding_INotificationService"], this.configurator.GetAdress("NotificationService_tcp"));
            notificationServiceHost.AddServiceEndpoint(
                typeof(INotificationService), this.configurator.Bindings["NetNamedPipeBinding_INetworkManagementService"], this.configurator.GetAdress("NotificationService_pipe"));

			PublishService(notificationServiceHost);

            // This host skips PublishService, so it gets no throttling, fault detail, credentials
            // or authentication endpoint behavior. Its NetTcpBinding is built here with
            // SecurityMode.None rather than taken from the configurator.
            var connectionServiceHost = new ServiceHost(typeof(ConnectionService));
            connectionServiceHost.AddServiceEndpoint(
                typeof(IConnectionService), new NetTcpBinding
                {
                    Security = new NetTcpSecurity
                    {
                        Mode = SecurityMode.None
                    }
                }, this.configurator.GetAdress("ConnectionService_tcp"));
            connectionServiceHost.Open();
            this.hosts.Add(connectionServiceHost);
            // The Mono.Runtime type resolves only under the Mono runtime, so the ambient
            // transaction is cleared only there.
            if (Type.GetType("Mono.Runtime") != null)
            {
                // Mono's ServiceHost.Open leaves transactions of its own as the thread's ambient one; the database
                // work that follows on this thread would join them and never commit.
                System.Transactions.Transaction.Current = null;
            }
            
            // Each background service is assigned before Run, so if a later constructor or Run
            // throws, the ones already created can still be released by Dispose.
            this.keyInfoMonitoringService = new KeyInfoMonitoringService();
            this.keyInfoMonitoringService.Run();

            this.licenseMonitoringService = new LicenseMonitoringService(1000, 10000); // раз в 10 c, задержка 1c.
            this.licenseMonitoringService.Run();

            this.envelopeCleanerService = new EnvelopeJournalCleanerService();
            this.envelopeCleanerService.Run();

            this.auditCleanerService = new AuditJournalCleanerService();
            this.auditCleanerService.Run();

            // Gets the journal connection string and the shared event publisher.
            this.blockMonitoringService = new BlockMonitoringService(
                SingletonEventPublisher.Instance,
                ConfigurationManager.ConnectionStrings[JournalConnectionStringSectionName].ConnectionString, 100, 10000); // задержка 100 мс. раз в 10 c
            this.blockMonitoringService.Run();

            // Gets the main context connection string rather than the journal one.
            this.crlMonitoringService = new CrlMonitoringService(
                ConfigurationManager.ConnectionStrings[ConnectionStringSectionName].ConnectionString, 
                30000, 
                10000); // раз в 10 c.
            this.crlMonitoringService.Run();

            this.freeSpaceMonitoringService = new DiskFreeSpaceMonitoringService(60000, 50000); // раз в 60 c, каталог не может быть меньше 50 мб
            // Stop disposes this service, which waits for its running tick; so it runs off the tick.
            this.freeSpaceMonitoringService.OnDiskFull += () => System.Threading.Tasks.Task.Run(() =>
                {
                    // Stop disposes every host and service, this disk monitor included, before the
                    // OnDiskFull subscribers run. WinNссServiceHost subscribes ServiceBase.Stop,
                    // whose OnStop calls controller.Stop again, so Dispose is reached twice on
                    // this path.
                    this.Stop();
                    this.RaiseOnDiskFull();
                });
            this.freeSpaceMonitoringService.Run();

            this.coordinatorCleanService = new PreviousCoordinatorCleanService(3600000, 60000); // раз в час, каталог может быть не уделен в течении часа.
            this.coordinatorCleanService.Run();

            // DictionaryCreator and DictionarySender are container singletons registered in
            // InitializeDependencies. The settings type is not registered in this class, so the
            // locator must already provide it.
            var autoUpdateServiceSettings = ServiceLocator.Current.Resolve<DictionaryKeysAutoUpdateServiceSettings>();
            var dictionaryKeysBuilder = ServiceLocator.Current.Resolve<DictionaryCreator>();
            var dictionarySender = ServiceLocator.Current.Resolve<DictionarySender>();
            autoUpdateService.Start(autoUpdateServiceSettings, dictionaryKeysBuilder, dictionarySender);
        }

        /// <summary>
        /// Stop all services.
        /// </summary>
        public void Stop()
        {
            // Raised before Dispose, so the notification host is still open when the stopped event
            // is published.
            SingletonEventPublisher.Instance.RaiseServiceStoped();

            this.Dispose();

            WinNccLogger.WriteInformation("Service Host Stoped", "Infrastructure");
        }

        #endregion
        
        #region Methods

        /// <summary>
        /// Resolves RetrievePipeline, reads the culture LCID from it and makes that culture the
        /// default. Any failure, such as an LCID that CultureInfo rejects, is logged and swallowed.
        /// </summary>
        private static void SetDefaultCulture()
        {
            try
            {
                using (var retrievePipeline = ServiceLocator.Current.Resolve<RetrievePipeline>())
                {
                    // установить культуру сервера по умолчанию, т. к. она влияет на работу Entity Framework
                    int lcid = retrievePipeline.GetCurrentCultureLCID();
                    var culture = new System.Globalization.CultureInfo(lcid);
                    CultureHelper.SetDefaultCulture(culture);
                }
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "RetrievingData");
            }
        }

        /// <summary>
        /// The helper is disposed after the check. Exceptions are not caught here and end Start.
        /// </summary>
        private void CheckDbStateBeforeStart()
        {
            using (var winNccStartHelper =
                     ServiceLocator.Current.Resolve<IWinNccStartHelper>())
            {
                winNccStartHelper.CheckDbStateBeforeStart();
            }
        }

        [Conditional("CheckIntegrity")]
        private void CheckIntegrity()
        {
            // Compares the files under the application base directory against ServerCheckSum.crg.
            // A mismatch is logged and thrown as a BusinessRuleException with a localized message,
            // which ends Start.
            if (!HashProvider.CheckIntegrity(AppDomain.CurrentDomain.BaseDirectory, "ServerCheckSum.crg"))
            {
                var exception = new BusinessRuleException(Resources.ProgramFilesAreDamagedReinstallProgramViPNetNcc);
                WinNccLogger.WriteError(exception, "Check Integrity");
                throw exception;
            }
        }

        /// <summary>
        /// Returns the first StateWatcher task that has an expiration date, or null. For example,
        /// given a StateWatcher without a date followed by one with a date, it returns the second.
        /// </summary>
        private AppliedTask GetNewStateWatcherTaskWithExpirationDate(System.Collections.Generic.List<AppliedTask> appliedTasks)
        {
            return appliedTasks.FirstOrDefault(x =>
                    x.Code == AppliedTaskNumber.StateWatcher
                    && x.ExpirationDate.HasValue);
        }

        /// <summary>
        /// Registers serverStateService before ServiceLocatorManager.Initialize and the package
        /// processor singleton. The start helper is registered only if nothing else is, so an
        /// earlier registration wins.
        /// </summary>
        private void InitializeDependencies()
        {
            try
            {
                ServiceLocator.Current.RegisterInstance<IServerStateService>(this.serverStateService);
                ServiceLocatorManager.Initialize(
                    ConfigurationManager.ConnectionStrings[ConnectionStringSectionName].ConnectionString,
                    ConfigurationManager.ConnectionStrings[JournalConnectionStringSectionName].ConnectionString);

                ServiceLocator.Current.RegisterType<IIncomingPackageDataProcessor,
                    IncomingPackageDataProcessor>(
                    new ContainerControlledLifetimeManager());

                if (!ServiceLocator.Current.IsRegistered<IWinNccStartHelper>())
                {
                    ServiceLocator.Current.RegisterType<IWinNccStartHelper, WinNccStartHelper>();
                }

                ServiceLocator.Current.RegisterType<DictionarySender>(
                     new ContainerControlledLifetimeManager()
                );
                
                ServiceLocator.Current.RegisterType<DictionaryCreator>(
                    new ContainerControlledLifetimeManager()
               );

                
            }
            catch (LicenseException ex)
            {
                WinNccLogger.WriteError(ex, "Infrastructure");

                if (ex.InnerException != null
                    && ex.InnerException is System.IO.FileNotFoundException)
                {
                    // Возвращаем только LicenseException без StackTrace, т. к. в StackTrace может быть путь к файлу и
                    // его содержимое, оно для пользователя никакой информации не несет.
                    throw new LicenseException(ex.Message);
                }
                // Every other LicenseException is rethrown unchanged, with its original stack
                // trace.
                throw;
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "Infrastructure");
                // Non-license failures are logged under Infrastructure and rethrown as they are.
                throw;
            }
        }

        private void PublishService(ServiceHost service)
        {
            // Caps concurrent calls, sessions and instances at 250 each for every host published
            // through this method.
            var throttling = new ServiceThrottlingBehavior
            {
                MaxConcurrentCalls = 250,
                MaxConcurrentSessions = 250,
                MaxConcurrentInstances = 250
            };

            service.Description.Behaviors.Add(throttling);
            // Find returns null when the behavior is absent. This relies on the
            // ServiceDebugBehavior that WCF adds to a host's description when the host loads its
            // configuration.
            var debug = service.Description.Behaviors.Find<ServiceDebugBehavior>();
            debug.IncludeExceptionDetailInFaults = true;

            // The validator and certificate setup sits outside the try below, so errors here
            // propagate without being logged by this method. The certificate is looked up in
            // LocalMachine TrustedPeople by the subject CN=WinNCC.
            if (this.configurator.UseAuthenthication)
            {
                service.Credentials.UserNameAuthentication.CustomUserNamePasswordValidator = new EmptyCredentialsValidator();
                service.Credentials.UserNameAuthentication.UserNamePasswordValidationMode = System.ServiceModel.Security.UserNamePasswordValidationMode.Custom;

                service.Credentials.ServiceCertificate.SetCertificate(
                    System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine,
                    System.Security.Cryptography.X509Certificates.StoreName.TrustedPeople,
                    System.Security.Cryptography.X509Certificates.X509FindType.FindBySubjectDistinguishedName,
                    "CN=WinNCC");
            }
            
            try
            {
                // For example, the data service host has a tcp and a pipe endpoint: only the tcp
                // one gets the behavior. The authentication service host gets none on either.
                if (this.useAuthenticationEndpointBehavior
                    && service.Description.ServiceType != typeof(AuthenficationService))
                {
                    foreach (var ep in service.Description.Endpoints)
                    {
                        // Compares exact types, so only endpoints whose binding is exactly
                        // NetNamedPipeBinding are skipped.
                        if (ep.Binding.GetType() != typeof(NetNamedPipeBinding))
                        {
                            ep.Behaviors.Add(new AuthenticationEndpointBehavior());
                        }
                    }
                }

                service.Open();
                // Added only after Open succeeds, so Dispose and Abort never touch a host that
                // failed to open.
                this.hosts.Add(service);
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "Infrastructure");
                throw;
            }
        }

        private void RaiseOnDiskFull()
        {
            // Copied to a local so that an unsubscribe between the null check and the call cannot
            // leave a null delegate to invoke.
            var handler = this.OnDiskFull;
            if (handler != null)
            {
                handler();
            }
        }

        private void ReplaceStateWatcherRegistration(IEntityRepository repository, AppliedTask stateWatcher)
        {
            var stateWatcherRegistrations =
                repository.GetAppliedTaskRegistrations(AppliedTaskNumber.StateWatcher);

            // Points each existing StateWatcher registration at the new task, saving after every
            // one.
            foreach (var registration in stateWatcherRegistrations)
            {
                registration.SetAppliedTask(stateWatcher);
                repository.Save();
            }
        }

        /// <summary>
        /// Тестирует подключение к БД.
        /// </summary>
        private void TestDatabaseConnection()
        {
            // Parses the journal entity connection string to get the inner SQL provider string. It
            // overrides that string's connect timeout, then opens and closes one connection, which
            // throws if the server cannot be reached in time.
            var connectionStringBuilder = new System.Data.Entity.Core.EntityClient.EntityConnectionStringBuilder(
                ConfigurationManager.ConnectionStrings[JournalConnectionStringSectionName].ConnectionString);
            var providerConnectionStringBuilder = new SqlConnectionStringBuilder(connectionStringBuilder.ProviderConnectionString);
            providerConnectionStringBuilder.ConnectTimeout = TimeoutForTestingConnection;

            using (var connection = new SqlConnection(providerConnectionStringBuilder.ConnectionString))
            {
                connection.Open();              
            }
        }

        private void UpdateDbVersion()
        {
            // ClearDbBlock is reached only after a successful commit. If an update throws, the
            // block stays set and the exception propagates out of Start.
            serverStateService.EnableDbBlock(
                blockMessage: "Восстановление БД",
                sessionId: Guid.Empty,
                requestId: Guid.Empty,
                lockState: InternalLockState.UpdateDataStructure, // в этом состоянии менеджер не стартует.
                shouldNotifyClient: false,
                timeOut: 60000); // таймаут операции 60 сек

            using (var uow = new UnitOfWork())
            {
                var repository = new EntityRepository(uow);

                // The structure is updated only when the stored database version check fails. The
                // keys are cleared only when DatabaseManager reports it is necessary. Both steps
                // come before the single commit.
                if (!repository.CheckDataBaseVersion())
                {
                    DatabaseManager.UpdateStructure();
                }

                if (DatabaseManager.IsNessesaryClearKeySet())
                {
                    DatabaseManager.ClearKeys();
                }

                uow.Commit();
            }

            this.serverStateService.ClearDbBlock();
        }

        private void UpdateLicenseFormatIfNeeded()
        {
            try
            {
                Lantevan.WinNcc.Contracts.License.FormatVersion formatVersion;
                // тут репоситарий без событий, чтобы не создавать задания, так как при пересохранении лицензии создаются новые применненые задания и введения версии формата,
                // в котором были сделаны задания, будет актуально только для новых Applied Task (т.е. заданий, созданных после обновления уровня лицензирования), 
                // поэтому следует контролировать видимость данного кода разработчикам новых версий.
                using (var uow = new UnitOfWork())
                {
                    var repository = new EntityRepository(uow);
                    var ownLicense = repository.GetOwnLicense();
                    // A server without its own license skips the format update and the
                    // StateWatcher replacement.
                    if (ownLicense == null)
                    {
                        // нет лицензий
                        return;
                    }
                    // The format version is read before any license's content is updated and is
                    // kept for the comparison below, after the unit of work is closed.
                    formatVersion = ownLicense.FormatVersion;

                    // Every stored license, not only the server's own, is brought to the current
                    // content format and saved in one commit.
                    repository.GetAllLicenses().ForEach(license =>
                    {
                        license.UpdateContentFormatIfNeeded();
                    });

                    repository.Save();
                    uow.Commit();
                }

                // For example, an own license older than Version3 triggers the StateWatcher
                // replacement, while Version3 or later skips it.
                if (formatVersion < Lantevan.WinNcc.Contracts.License.FormatVersion.Version3)
                {
                    UpdateStateWatcher();
                }
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "Infrastructure");
                throw;
            }
        }

        /// <summary>
        /// Runs in a ReadCommitted unit of work. It creates the applied tasks from the own license
        /// content that do not exist yet, picks the StateWatcher among them that has an expiration
        /// date, and moves all registrations onto it.
        /// </summary>
        private void UpdateStateWatcher()
        {
            // обновляет задание StateWatcher (задание слежения за состоянием левых узлов)
            // старая версия задания удаляется, новая создаётся
            // все регистраии старого заданий перерегистрируются на новое
            using (var transaction = UnitOfWork.OpenInTransaction(System.Data.IsolationLevel.ReadCommitted))
            {
                // создавать задания без реагирования на события
                var repository = RepositoryFactory.CreateWithoutEvents();
                var ownLicense = repository.GetOwnLicense();
                var licenseLoader = ServiceLocator.Current.Resolve<LicenseLoader>();
                var licenseContainer = ServiceLocator.Current.Resolve<ILicenseContainer>();
                var stateWatchers = licenseLoader.CreateNonExistingAppliedTasks(licenseContainer, ownLicense.Content);
                var stateWatherWithExpireDate = GetNewStateWatcherTaskWithExpirationDate(stateWatchers);

                if (stateWatherWithExpireDate != null)
                {
                    // When no new StateWatcher with an expiration date was created, existing
                    // registrations are left as they are.
                    this.ReplaceStateWatcherRegistration(repository, stateWatherWithExpireDate);
                }

                // Complete is reached only when every step above succeeded, so a failure ends the
                // block without calling it.
                transaction.Complete();
            }
        }

        #endregion
    }
}
