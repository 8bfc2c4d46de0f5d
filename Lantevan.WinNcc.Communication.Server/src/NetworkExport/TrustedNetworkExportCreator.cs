/*
 * Runs one stored procedure with the own and trusted network ids and writes each result row as one
 * text line in the export encoding, returning a single file. The class carries many export
 * attributes, each giving a procedure name, a row format and a file name pattern, so one instance
 * is made per attribute with those values. A row's columns fill the format's placeholders in
 * order.
 */
using System.Data;
using Stubs.SqlServer;
using System.IO;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Connections;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.NetworkExport
{
	/// <summary>
	/// Класс, который отвечает за экспорт опорной/подчиненной сети на абонентском пункте 
	/// </summary>
	[NetworkExport(StringFormat = "{0:X4}{1:X4} {2:X4}{3:X4}", FileName = "DC{0}.TXT", StoredProcedureName = "[Export].usp_GetExportDataForDCfile")]//dк
	[NetworkExport(StringFormat = "N {0}\r\nS {1}\r\nL {2}\r\nE {3}", FileName = "GT{0}.WAY", StoredProcedureName = "[Export].usp_GetExportDataForGTfile")]//gt
	[NetworkExport(StringFormat = "{0:X4}{1:X4} {2}", FileName = "AL{0}.TXT", StoredProcedureName = "[Export].usp_GetUserAliasesForExport")]//al
	[NetworkExport(StringFormat = "{1:X4} {2:X4}{3:X4} {0}", FileName = "BC{0}.TXT", StoredProcedureName = "[Export].usp_GetExportDataForBCfile")]//bc
	[NetworkExport(StringFormat = "{0:X4}{1:X4}{2} {3}", FileName = "TU{0}.TXT", StoredProcedureName = "[Export].usp_GetExportDataForTUfile")]//tu
	[NetworkExport(StringFormat = "{0:X4}{1:X4}{2:X4}  {3} {4,-15}", FileName = "EN{0}.TXT", StoredProcedureName = "[Export].usp_FillExtNetForTrustedNetworks")]//en
	[NetworkExport(StringFormat = "{1,-50} {0:X4}{2:X4} {0:X4}{3:X4} {4}", FileName = "UN{0}.TXT", StoredProcedureName = "[Export].usp_GetExportDataForUNfile")]//un
	[NetworkExport(StringFormat = "{0:X4}{1:X4} {0:X4}{2:X4} {0:X4}{3:X4} {4} {5}", FileName = "UL{0}.TXT", StoredProcedureName = "[Export].usp_GetExportDataForULfile")]//ul
	[NetworkExport(StringFormat = "{0,-50} {1} {2} {3:X4}{4:X4}{5:X4}{6:X4} {4:X4}{7:X4}", FileName = "NN{0}.TXT",	StoredProcedureName = "[Export].usp_GetNetworkNodesForExport")]//nn
	[NetworkExport(StringFormat = "{0:X4} {1:X4}{2:X4} {3}", FileName = "DNS{0}.TXT", StoredProcedureName = "[Export].[usp_GetExportDataForDNSfile]")]//dns
	[NetworkExport(StringFormat = "{0:X4}{1:X4} {2:X4}{3:X4}", FileName = "UC{0}.TXT", StoredProcedureName = "[Export].usp_GetExportDataForUCfile")]//uc
	[NetworkExport(StringFormat = "{0:X4}{1:X4} {0:X4}{2:X4} {3}", FileName = "NG{0}.TXT", StoredProcedureName = "[Export].usp_GetExportDataForNGfile")]//ng
	[NetworkExport(StringFormat = "{0:X4}{1:X4} {2}", FileName = "AN{0}.TXT", StoredProcedureName = "[Export].usp_GetUserNamesForExport")]//an
	public class TrustedNetworkExportCreator : ExportCreator
	{
		/// <summary>
		/// Идентификатор собственной сети
		/// </summary>
		private readonly int ownNetworkId;

		/// <summary>
		/// Идентификатор доверенной сети
		/// </summary>
		private readonly int trustedNetworkId;

		/// <summary>
		/// Создание генератора
		/// </summary>
		/// <param name="ownNetworkId">Идентификатор собственной сети</param>
		/// <param name="trustedNetworkId">Идентификатор доверенной сети</param>
		/// <param name="storedProcedureName">Имя хранимой процедуры</param>
		/// <param name="stringFormat">Формат строки</param>
		/// <param name="comment">Примечание</param>
		public TrustedNetworkExportCreator(int ownNetworkId, int trustedNetworkId, string storedProcedureName, string stringFormat, string comment) : base (storedProcedureName, stringFormat, comment)
		{
			this.ownNetworkId = ownNetworkId;
			this.trustedNetworkId = trustedNetworkId;
		}

		///<summary>
		/// Создание данных файла экспорта
		///</summary>
		///<param name="fileName">Имя файла</param>
		///<returns>Сгенерированные файлы экспорта <see cref="FileContainer"/></returns>
		public override System.Collections.Generic.IEnumerable<FileContainer> CreateExportData(string fileName)
		{
			// The stream and writer are not disposed here: disposing a StreamWriter closes the
			// stream it wraps, and the stream is handed out inside the returned FileContainer.
			MemoryStream memoryStream = new MemoryStream();
			StreamWriter textWriter = new StreamWriter(memoryStream, ExportCreator.ExportEncoding);
			using (var connection = ServiceLocator.Current.Resolve<ConnectionFactory>().Create())
			{
				// The command is made through the helper with a timeout value of 600, because
				// these export procedures may run long.
				using (var command = SqlHelper.CreateCommandWithSpecificTimeout(connection, 600))
				{
					connection.Open();
					command.CommandText = StoredProcedureName;
					command.CommandType = CommandType.StoredProcedure;
					command.Parameters.Add(new SqlParameter("OwnNetworkId", SqlDbType.Int)).Value = ownNetworkId;
					command.Parameters.Add(new SqlParameter("TrustedNetworkId", SqlDbType.Int)).Value = trustedNetworkId;
					var reader = command.ExecuteReader();
					// The column count is read once, so every row array below has exactly one slot
					// per column.
					int fieldCount = reader.FieldCount;
					try
					{
						while (reader.Read())
						{
							// A fresh array per row is passed as the format arguments, so {0} is
							// the first column, {1} the second, and so on; a placeholder past the
							// last column makes WriteLine throw. Example: with the DC format
							// "{0:X4}{1:X4} {2:X4}{3:X4}", a row of 1, 42, 3, 7 becomes "0001002A
							// 00030007".
							object[] vals = new object[fieldCount];
							reader.GetValues(vals);
							textWriter.WriteLine(StringFormat, vals);
						}
						// Flushing moves the writer's buffered text into the memory stream;
						// without it the returned file could be short or empty.
						textWriter.Flush();
					}
					finally
					{
						// The reader is closed even when a row fails to format, before the command
						// and connection are disposed.
						reader.Dispose();
					}
					// If the procedure returns no rows, the file is still produced, with no lines
					// in it.
					return new System.Collections.Generic.List<FileContainer> {new FileContainer(fileName, memoryStream)};
				}
			}
		}
	}
}
