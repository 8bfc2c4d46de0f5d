/*
 * Gives dictionary builders a way to run stored procedures and stream their rows. Each call builds
 * a StoredProcedureCommand, which opens a new read-uncommitted transaction scope and a connection
 * resolved from the service locator. Reader wraps such a command together with its data reader and
 * releases both on Dispose. ExecuteScalar creates, runs and disposes one within a single call.
 * Node ids are passed either as one integer parameter or as a structured table parameter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Stubs.SqlServer;
using System.Transactions;

using Unity;

using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Core.Extensions;
using Lantevan.WinNcc.ServiceLocation;

namespace Lantevan.WinNcc.Directories
{
	public class DictionaryBuilderBase
	{
		/// <summary>
		/// Sends the ids as one structured (table-valued) parameter built by ToDataTable, so the
		/// procedure receives every id in a single call.
		/// </summary>
		protected SqlParameter CreateParameter(string parameterName, IEnumerable<int> nodeIds)
		{
			var nodeIdsTable = nodeIds.ToDataTable();
			var parameter = new SqlParameter(parameterName, SqlDbType.Structured) { Value = nodeIdsTable };
			return parameter;
		}

		protected Reader CreateReader(string commandText, IEnumerable<int> nodeIds, string parameterName)
		{
			var parameter = CreateParameter(parameterName, nodeIds);
			return new Reader(commandText, parameter);
		}

		protected Reader CreateReader(string commandText, int nodeId)
		{
			var parameterNodeId = new SqlParameter("@nodeId", nodeId);
			return new Reader(commandText, parameterNodeId);
		}

		protected T ExecuteScalar<T>(string commandText, int parameter, string parameterName)
		{
			using (var command = new StoredProcedureCommand(commandText, new SqlParameter(parameterName, parameter)))
			{
				var result = command.ExecuteScalar();
				// Convert.ChangeType throws InvalidCastException on a null or DBNull result when T
				// is a value type.
				return (T)Convert.ChangeType(result, typeof(T));
			}
		}

		#region Nested type: Reader

		/// <summary>
		/// The caller must dispose it, as both builders do with using, to release the data reader,
		/// the command, its connection and the transaction scope.
		/// </summary>
		protected class Reader : IDisposable
		{
			private readonly StoredProcedureCommand command;
			private readonly SqlDataReader reader;

			public Reader(string commandText, params SqlParameter[] parameters)
			{
				command = new StoredProcedureCommand(commandText, parameters);
				try
				{
					// If execution fails, the command is disposed before rethrowing, because no
					// Reader is returned that could dispose it later.
					reader = command.ExecuteReader();
				}
				catch
				{
					command.Dispose();
					throw;
				}
			}

			public object this[int column]
			{
				get
				{
					return reader[column];
				}
			}

			#region IDisposable Members

			public void Dispose()
			{
				// The data reader is closed before its command and connection are released.
				reader.Dispose();
				command.Dispose();
			}

			#endregion

			public bool GetBoolean(int column)
			{
				return reader.GetBoolean(column);
			}

			/// <summary>
			/// Only GetDateTime and GetString map a database NULL to null; the other typed getters
			/// read the value without a NULL check.
			/// </summary>
			public DateTime? GetDateTime(int column)
			{
				if (reader.IsDBNull(column))
					return null;
				return reader.GetDateTime(column);
			}

			public short GetInt16(int column)
			{
				return reader.GetInt16(column);
			}

			public int GetInt32(int column)
			{
				return reader.GetInt32(column);
			}

			public int GetOrdinal(string columnName)
			{
				return reader.GetOrdinal(columnName);
			}

			public string GetString(int column)
			{
				if (reader.IsDBNull(column))
				{
					return null;
				}
				return reader.GetString(column);
			}

			public bool IsDBNull(int column)
			{
				return reader.IsDBNull(column);
			}

			public void NextResult()
			{
				reader.NextResult();
			}

			public bool Read()
			{
				return reader.Read();
			}
		}

		#endregion

		#region Nested type: StoredProcedureCommand

		private class StoredProcedureCommand : IDisposable
		{
			private readonly SqlCommand command;
			private readonly SqlConnection connection;
			private readonly TransactionScopeDecorator transaction;

			public StoredProcedureCommand(string commandText, params SqlParameter[] parameters)
			{
				// Read-uncommitted reads with the maximum transaction timeout, in a scope
				// requested with RequiresNew.
				var transactionOption = new TransactionOptions
				{
					IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted,
					Timeout = TransactionManager.MaximumTimeout
				};
				transaction = new TransactionScopeDecorator(TransactionScopeOption.RequiresNew, transactionOption);
				connection = ServiceLocator.Current.Resolve<SqlConnection>();
				command = SqlHelper.CreateCommandWithSpecificTimeout(connection, 600);
				command.CommandText = commandText;
				command.CommandType = CommandType.StoredProcedure;
				command.Parameters.AddRange(parameters);
				// The connection is opened last, after the scope exists and the command is fully
				// configured.
				connection.Open();
			}

			public void Dispose()
			{
				command.Dispose();
				connection.Dispose();
				// Complete is called on every dispose, after the command and connection are
				// released, so the scope is marked complete even when reading stopped early.
				transaction.Complete();
				transaction.Dispose();
			}

			public SqlDataReader ExecuteReader()
			{
				return command.ExecuteReader();
			}

			public object ExecuteScalar()
			{
				return command.ExecuteScalar();
			}
		}

		#endregion
	}
}
