namespace Lantevan.WinNcc.Tests.ServerDependencies
{
    using System;
    using System.Collections.Generic;
    using Stubs.SqlServer;
    using SqlConnectionStringBuilder = System.Data.SqlClient.SqlConnectionStringBuilder;
    using System.Linq;
    using System.Reflection;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Edm.EventDataManagement;
    using Lantevan.WinNcc.EntityTranslators;
    using Lantevan.WinNcc.Pipelines;
    using Lantevan.WinNcc.ServerDependencies;
    using Lantevan.WinNcc.ServiceLocation;
    using Lantevan.WinNcc.Workflow;
    using Lantevan.WinNcc.Workflow.LicenseManager;
    using Unity;
    using Xunit;

    /// <summary>
    /// Строки подключения сервера и контейнер, который заполняет ServiceLocatorManager (без базы данных: до первого обращения к ней).
    /// </summary>
    public class ServerDependenciesTests
    {
        /// <summary>
        /// Loopback port 1 with a one-second timeout makes the first database access fail quickly
        /// with SqlException, which Probe expects as its first value.
        /// </summary>
        private const string Db = "Data Source=127.0.0.1,1;Initial Catalog=WinNcc;Connect Timeout=1";

        private const string Journals = "Data Source=127.0.0.1,1;Initial Catalog=WinNccJournals;Connect Timeout=1";

        [Fact]
        public void ConnectionStringIsTakenInEitherFormAndTheOtherFormIsDerived()
        {
            var plain = new ConnectionBuilder(Db, Journals);
            // The derived entity strings are fed back in, and the plain strings derived from them
            // must match the originals.
            var entity = new ConnectionBuilder(plain.EntityConnectionString, plain.JournalsEntityConnectionString);

            Assert.Contains("res://*/WinNccModel.csdl", plain.EntityConnectionString);
            Assert.Contains("res://*/JournalDataContext.csdl", plain.JournalsEntityConnectionString);
            Assert.Equal(plain.DataBaseConnectionString, entity.DataBaseConnectionString);
            Assert.Equal("WinNccJournals", new SqlConnectionStringBuilder(entity.JournalsDataBaseConnectionString).InitialCatalog);
            Assert.Equal("WinNcc", entity.GetDbConnection().Database);
        }

        [Theory]
        [InlineData(" ", typeof(ArgumentException))]
        [InlineData("WinNcc", typeof(FormatException))]
        public void RefusesAMissingOrMalformedConnectionString(string connectionString, Type error)
        {
            // A whitespace-only string counts as missing (ArgumentException). A string that is not
            // key=value pairs gives FormatException. Both must carry a message.
            var exception = Record.Exception(() => new ConnectionBuilder(connectionString));

            Assert.IsType(error, exception);
            Assert.False(string.IsNullOrEmpty(exception.Message));
        }

        [Fact]
        public void ContainerHoldsWhatTheServerResolvesAsFarAsItGetsWithoutADatabase()
        {
            // Свой домен: ServiceLocator и генератор идентификаторов статичны, остальные тесты их не увидят.
            var domain = AppDomain.CreateDomain("ServerDependencies", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // Probe runs inside the new domain through remoting, so whatever it registers in
                // static state is dropped by Unload.
                var probe = (Probe)domain.CreateInstanceAndUnwrap(typeof(Probe).Assembly.FullName, typeof(Probe).FullName);

                // In order: the error Initialize stops with, both catalog names, the unregistered
                // translators and actions (both must be empty), three state managers, the
                // statistics controller type, and whether LicenseLoader is registered.
                Assert.Equal(new[] { "SqlException", "WinNcc", "WinNccJournals", string.Empty, string.Empty, "3", "EmptyStatisticsController`2", "True" }, probe.Run());
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        public sealed class Probe : MarshalByRefObject
        {
            public string[] Run()
            {
                // Initialize is expected to throw at its first database access. The configuration
                // steps are then run by reflection, and those that take a parameter get the
                // journals string.
                var error = Record.Exception(() => ServiceLocatorManager.Initialize(Db, Journals));
                var container = ServiceLocator.Current;
                foreach (var step in new[] { "ConfigureRepository", "ConfigureJournalRepository", "ConfigureTranslators", "ConfigureActions", "ConfigureLicenseController", "LoadStateManages", "ConfigureStatisticsController" })
                {
                    var method = typeof(ServiceLocatorManager).GetMethod(step, BindingFlags.NonPublic | BindingFlags.Static);
                    method.Invoke(null, method.GetParameters().Length == 0 ? null : new object[] { Journals });
                }

                // Each translator must be registered under both its DTO type name and its entity
                // type name, for either translator interface. Any name left unregistered is listed
                // as "Type:Name".
                var translators = typeof(TranslatorAttribute).Assembly.GetExportedTypes()
                    .SelectMany(type => type.GetCustomAttributes<TranslatorAttribute>(false).Select(a => new { type, a }))
                    .SelectMany(t => new[] { t.a.DtoType.Name, t.a.EntityType.Name }.Select(name => new { t.type, name }))
                    .Where(t => !container.IsRegistered(typeof(IBaseTranslator2), t.name) && !container.IsRegistered(typeof(IBaseTranslator), t.name))
                    .Select(t => t.type.Name + ":" + t.name);
                // The string form of every action attribute must be a registration name for
                // IAction.
                var actions = typeof(ModificationActionAttribute).Assembly.GetExportedTypes()
                    .SelectMany(type => type.GetCustomAttributes<ModificationActionAttribute>(false))
                    .Where(a => !container.IsRegistered<IAction>(a.ToString()))
                    .Select(a => a.ToString());
                return new[]
                {
                    error.GetType().Name,
                    container.Resolve<SqlConnection>().Database,
                    container.Resolve<SqlConnection>("Journals").Database,
                    string.Join(", ", translators),
                    string.Join(", ", actions),
                    container.Resolve<IEnumerable<IStateManager2>>().Count().ToString(),
                    container.Resolve<IStatisticsController<StatisticsKeyForNccService>>().GetType().Name,
                    container.IsRegistered<LicenseLoader>().ToString(),
                };
            }
        }
    }
}
