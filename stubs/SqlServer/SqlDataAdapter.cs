// SQL Server's replacement for this project, handing every statement on to PostgreSQL through Npgsql.
// This file: SqlDataAdapter (Fill through SqlCommand) and SqlClientFactory.
using System.Data;
using System.Data.Common;

namespace Stubs.SqlServer
{
    public sealed class SqlDataAdapter : DbDataAdapter, IDbDataAdapter
    {
        public SqlDataAdapter()
        {
        }

        public SqlDataAdapter(SqlCommand selectCommand)
        {
            SelectCommand = selectCommand;
        }

        public SqlDataAdapter(string selectCommandText, SqlConnection selectConnection)
        {
            SelectCommand = new SqlCommand(selectCommandText, selectConnection);
        }

        public SqlDataAdapter(string selectCommandText, string selectConnectionString)
        {
            SelectCommand = new SqlCommand(selectCommandText, new SqlConnection(selectConnectionString));
        }

        public new SqlCommand SelectCommand { get; set; }

        public new SqlCommand InsertCommand { get; set; }

        public new SqlCommand UpdateCommand { get; set; }

        public new SqlCommand DeleteCommand { get; set; }

        IDbCommand IDbDataAdapter.SelectCommand
        {
            get { return SelectCommand; }
            set { SelectCommand = (SqlCommand)value; }
        }

        IDbCommand IDbDataAdapter.InsertCommand
        {
            get { return InsertCommand; }
            set { InsertCommand = (SqlCommand)value; }
        }

        IDbCommand IDbDataAdapter.UpdateCommand
        {
            get { return UpdateCommand; }
            set { UpdateCommand = (SqlCommand)value; }
        }

        IDbCommand IDbDataAdapter.DeleteCommand
        {
            get { return DeleteCommand; }
            set { DeleteCommand = (SqlCommand)value; }
        }
    }

    /// <summary>The provider factory of the stand-in (Entity Framework and DbProviderFactories use it).</summary>
    public sealed class SqlClientFactory : DbProviderFactory
    {
        /// <summary>
        /// CreateCommandBuilder is not overridden, so it gives null here, where SqlClient's factory
        /// gives a SqlCommandBuilder.
        /// </summary>
        public static readonly SqlClientFactory Instance = new SqlClientFactory();

        private SqlClientFactory()
        {
        }

        public override DbCommand CreateCommand()
        {
            return new SqlCommand();
        }

        public override DbConnection CreateConnection()
        {
            return new SqlConnection();
        }

        public override DbParameter CreateParameter()
        {
            return new SqlParameter();
        }

        public override DbDataAdapter CreateDataAdapter()
        {
            return new SqlDataAdapter();
        }

        public override DbConnectionStringBuilder CreateConnectionStringBuilder()
        {
            return new System.Data.SqlClient.SqlConnectionStringBuilder();
        }
    }
}
