namespace Lantevan.WinNcc.Tests.Edm
{
    using System.Linq;
    using Lantevan.WinNcc.Edm;
    using NHibernate.Cfg;
    using NHibernate.Mapping.ByCode;
    using Xunit;

    /// <summary>
    /// Отображения NHibernate собираются по классам сущностей (поля, свойства, виртуальность для прокси) без обращения к базе.
    /// </summary>
    public class EntitiesMappingTests
    {
        [Fact]
        public void MapsBuildIntoASessionFactory()
        {
            // The server registers each assigned-id table at start (ServerDependencies ServiceLocatorManager); the maps read the names.
            var register = typeof(EntityIdGenerator).GetMethod("Register");
            // Register is generic, so it is closed over each entity type by reflection. Open
            // generic types are left out because they cannot be closed. A type named User is
            // registered as "[Ncc].[User]".
            foreach (var type in typeof(EntityKeyObject).Assembly.GetTypes().Where(t => typeof(EntityKeyObject).IsAssignableFrom(t) && !t.ContainsGenericParameters))
            {
                register.MakeGenericMethod(type).Invoke(null, new object[] { "[Ncc].[" + type.Name + "]" });
            }

            var mapper = new ModelMapper();
            mapper.AddMapping<NetworkObjectMap>();
            mapper.AddMapping<LinkableNetworkObjectMap>();
            mapper.AddMapping<NetworkNodeMap>();
            mapper.AddMappings(typeof(NetworkObjectMap).Assembly.GetExportedTypes());

            var configuration = new Configuration();
            configuration.SetProperty("dialect", "NHibernate.Dialect.MsSql2008Dialect");
            // Nothing connects to this server. With keyword import set to none, NHibernate does
            // not open a connection to read reserved words while building the factory.
            configuration.SetProperty("connection.connection_string", "Data Source=127.0.0.1;Initial Catalog=WinNcc;Integrated Security=True");
            configuration.SetProperty("hbm2ddl.keywords", "none");
            configuration.AddMapping(mapper.CompileMappingForAllExplicitlyAddedEntities());

            using (var factory = configuration.BuildSessionFactory())
            {
                var networkObject = factory.GetClassMetadata(typeof(NetworkObject));
                Assert.Contains("ExportedNetworks", networkObject.PropertyNames);
                Assert.Contains("Network", networkObject.PropertyNames);
                var user = factory.GetClassMetadata(typeof(User));
                Assert.Contains("Collectives", user.PropertyNames);
                Assert.Contains("Name", user.PropertyNames);
                Assert.NotNull(factory.GetClassMetadata(typeof(DnsZone)));
                // A floor on the number of mapped classes, so a scan that finds only a few maps
                // fails.
                Assert.True(factory.GetAllClassMetadata().Count > 50);
            }
        }
    }
}
