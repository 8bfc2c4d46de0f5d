/*
 * Extension that creates a command from the connection and sets its CommandTimeout to 600 unless
 * the caller passes another value.
 */
using Stubs.SqlServer;

namespace Lantevan.WinNcc.Core
{
	public static class SqlHelper
	{
		public static SqlCommand CreateCommandWithSpecificTimeout(this SqlConnection connection, int commandTimeout = 600)
		{
			var command = connection.CreateCommand();
			command.CommandTimeout = commandTimeout;
			return command;
		}
	}
}
