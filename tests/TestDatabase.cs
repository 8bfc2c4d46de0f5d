namespace Lantevan.WinNcc.Tests
{
    using System.Collections;
    using System.Configuration;
    using System.Reflection;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Edm.Connections;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.ServerDependencies;
    using Lantevan.WinNcc.ServiceLocation;
    using Unity;

    /// <summary>
    /// The database of the tests (tests/App.config's WinNccContext; `create-database.sh` makes it).
    /// </summary>
    internal static class TestDatabase
    {
        public static readonly string ConnectionString = Setting("WinNccContext");

        /// <summary>
        /// A connection string of tests/App.config.
        /// </summary>
        public static string Setting(string name)
        {
            return ConfigurationManager.ConnectionStrings[name].ConnectionString;
        }

        /// <summary>
        /// Sets up sessions as ServiceLocatorManager.Initialize does at the server's start (its id tables, repository,
        /// state managers, events cache, session factory), with the listener of the converter's sessions (no events). Other test classes register made-up tables in the
        /// process-wide id generator and build session factories of their own: those are dropped first.
        /// </summary>
        public static ConnectionFactory InitializeSessions()
        {
            var connectionFactory = new ConnectionFactory(ConnectionString);
            ((IDictionary)typeof(EntityIdGenerator).GetField("cache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            foreach (var step in new[] { "ConfigureEntityIdGenerator", "ConfigureRepository", "LoadStateManages" })
            {
                var method = typeof(ServiceLocatorManager).GetMethod(step, BindingFlags.NonPublic | BindingFlags.Static);
                method.Invoke(null, method.GetParameters().Length == 0 ? null : new object[] { connectionFactory });
            }

            ServiceLocator.Current.RegisterInstance(connectionFactory);
            ServiceLocator.Current.RegisterType<IMainEventListener, FakeMainEventListener>();
            ServiceLocator.Current.RegisterType<IEventsCache, EventsCache>();
            SessionFactory.Initialize(connectionFactory);
            return connectionFactory;
        }
    }
}
