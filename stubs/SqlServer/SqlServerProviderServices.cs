// SQL Server's replacement for this project, Entity Framework 6 part: the provider services that the journal model
// (JournalDataContext) and the KCA messages' model (KcaInteraction), SSDL Provider="System.Data.SqlClient", run on. EF6's own SQL Server provider
// (System.Data.Entity.SqlServer.SqlProviderServices) gives the manifest and writes the T-SQL commands; each command it
// makes is run through this stand-in's SqlCommand, which hands it on to PostgreSQL. Registered in the programs'
// App.config for the invariant name System.Data.SqlClient (entityFramework/providers, with DbProviderFactories
// pointing that name at Stubs.SqlServer.SqlClientFactory). Mono's DbProviderFactories keeps to machine.config's
// System.Data.SqlClient, so these services also give EF the stand-in's factory for that name (and the name for it).
namespace Stubs.SqlServer
{
    using System.Data.Common;
    using System.Data.Entity.Core.Common;
    using System.Data.Entity.Core.Common.CommandTrees;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Infrastructure.DependencyResolution;

    public sealed class SqlServerProviderServices : DbProviderServices
    {
        /// <summary>The instance EF takes (its providers are singletons found through this field).</summary>
        public static readonly SqlServerProviderServices Instance = new SqlServerProviderServices();

        private const string InvariantName = "System.Data.SqlClient";

        private SqlServerProviderServices()
        {
            AddDependencyResolver(new SingletonDependencyResolver<DbProviderFactory>(SqlClientFactory.Instance, InvariantName));
            AddDependencyResolver(new SingletonDependencyResolver<IProviderInvariantName>(new ProviderName(), SqlClientFactory.Instance));
        }

        private static DbProviderServices SqlServer
        {
            get { return System.Data.Entity.SqlServer.SqlProviderServices.Instance; }
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            return new StandInCommandDefinition(SqlServer.CreateCommandDefinition(providerManifest, commandTree).CreateCommand());
        }

        public override DbCommandDefinition CreateCommandDefinition(DbCommand prototype)
        {
            return new StandInCommandDefinition(prototype);
        }

        /// <summary>The models state their token (2008); a connection is not asked.</summary>
        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return "2008";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return SqlServer.GetProviderManifest(manifestToken);
        }

        private sealed class ProviderName : IProviderInvariantName
        {
            public string Name
            {
                get { return InvariantName; }
            }
        }

        /// <summary>Makes, for each execution, a stand-in command with the text, type and parameters of the one SQL Server's provider wrote.</summary>
        private sealed class StandInCommandDefinition : DbCommandDefinition
        {
            private readonly DbCommand prototype;

            public StandInCommandDefinition(DbCommand prototype)
            {
                this.prototype = prototype;
            }

            public override DbCommand CreateCommand()
            {
                DbCommand command = new SqlCommand();
                command.CommandText = prototype.CommandText;
                command.CommandType = prototype.CommandType;
                command.CommandTimeout = prototype.CommandTimeout;
                foreach (DbParameter source in prototype.Parameters)
                {
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = source.ParameterName;
                    parameter.DbType = source.DbType;
                    parameter.Direction = source.Direction;
                    parameter.Size = source.Size;
                    parameter.IsNullable = source.IsNullable;
                    parameter.Value = source.Value;
                    command.Parameters.Add(parameter);
                }

                return command;
            }
        }
    }
}
