// SQL Server's replacement for this project, handing every statement on to PostgreSQL through Npgsql.
// This file: NHibernate's driver over the stand-in's SqlConnection and SqlCommand (dialect stays MsSql2008Dialect).
using System.Data.Common;
using NHibernate.Driver;

namespace Stubs.SqlServer
{
    public class SqlServerDriver : DriverBase
    {
        public override bool UseNamedPrefixInSql
        {
            get { return true; }
        }

        public override bool UseNamedPrefixInParameter
        {
            get { return true; }
        }

        public override string NamedPrefix
        {
            get { return "@"; }
        }

        public override bool SupportsMultipleOpenReaders
        {
            get { return false; }
        }

        public override DbConnection CreateConnection()
        {
            return new SqlConnection();
        }

        public override DbCommand CreateCommand()
        {
            return new SqlCommand();
        }
    }
}
