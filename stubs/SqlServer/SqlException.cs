// SQL Server's replacement for this project, handing every statement on to PostgreSQL through Npgsql.
// This file: SqlException, PostgreSQL's errors under SQL Server's error numbers.
using System;
using System.Data.Common;
using System.IO;
using System.Net.Sockets;
using Npgsql;

namespace Stubs.SqlServer
{
    [Serializable]
    public sealed class SqlException : DbException
    {
        private SqlException(string message, Exception inner, int number, string sqlState)
            : base(message, inner)
        {
            Number = number;
            SqlState = sqlState;
            HResult = unchecked((int)0x80131904);
        }

        /// <summary>SQL Server's error number: 1205 deadlock, 2627/2601 unique key, -2 timeout, 547 reference,
        /// 515 null, 208 no such object, 2812 no such procedure, 53 no connection, 18456 login, 50000 raised.</summary>
        public int Number { get; }

        /// <summary>PostgreSQL's SQLSTATE, when the error came from the server.</summary>
        public string SqlState { get; }

        public override int ErrorCode
        {
            get { return HResult; }
        }

        internal static SqlException Create(string message, int number)
        {
            return new SqlException(message, null, number, null);
        }

        internal static bool Converts(Exception e)
        {
            return e is NpgsqlException || e is TimeoutException || e is SocketException || e is IOException;
        }

        internal static SqlException From(Exception e)
        {
            var pg = e as PostgresException;
            if (pg != null)
            {
                return new SqlException(pg.MessageText + (pg.Detail != null ? " " + pg.Detail : string.Empty), e, NumberOf(pg.SqlState), pg.SqlState);
            }

            bool timeout = e is TimeoutException || e.InnerException is TimeoutException
                || (e is NpgsqlException && e.Message.IndexOf("timeout", StringComparison.OrdinalIgnoreCase) >= 0);
            return new SqlException(e.Message, e, timeout ? -2 : 53, null);
        }

        private static int NumberOf(string sqlState)
        {
            switch (sqlState)
            {
                case "40P01": // deadlock_detected
                case "40001": // serialization_failure
                    return 1205;
                case "23505": return 2627; // unique_violation
                case "57014": return -2; // query_canceled (statement timeout)
                case "23503": return 547; // foreign_key_violation
                case "23514": return 547; // check_violation
                case "23502": return 515; // not_null_violation
                case "42P01": return 208; // undefined_table
                case "42883": return 2812; // undefined_function
                case "42703": return 207; // undefined_column
                case "28P01":
                case "28000": return 18456; // login failed
                case "3D000": return 4060; // no such database
                case "55P03": return 1222; // lock_not_available
                default: return 50000;
            }
        }
    }
}
