using System.Collections;
using System.Collections.Generic;
using System.Data;
using Stubs.SqlServer;
using System.IO;
using System.Text;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm.Connections;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.NetworkExport
{
	/// <summary>
	/// Класс, который отвечает за экспорт варианта режима работы конфигурации
	/// </summary>
	[NetworkExport(StringFormat = "", FileName = "", StoredProcedureName = "")] //var
	public class VariantCreator : ExportCreator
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
		public VariantCreator(int ownNetworkId, int trustedNetworkId, string storedProcedureName, string stringFormat, string comment)
			: base(storedProcedureName, stringFormat, comment)
		{
			this.ownNetworkId = ownNetworkId;
			this.trustedNetworkId = trustedNetworkId;
		}

		///<summary>
		/// Создание данных файла экспорта
		///</summary>
		///<param name="fileName">Имя файла</param>
		///<returns>Сгенерированные файлы экспорта <see cref="FileContainer"/></returns>
		public override IEnumerable<FileContainer> CreateExportData(string fileName)
		{
			int ownNetworkNumber;
			int trustedNetworkNumber;
			using (var repository = this.CreateRepository())
			{
				var ownNetwork = repository.GetOwnNetwork();
				var trustedNetwork = repository.GetById<Edm.Network>(this.trustedNetworkId);
				ownNetworkNumber = ownNetwork.Number;
				trustedNetworkNumber = trustedNetwork.Number;

			}
			using (var connection = ServiceLocator.Current.Resolve<ConnectionFactory>().Create())
			{
				// 600-second timeout, as in the other creators.
				using (var command = SqlHelper.CreateCommandWithSpecificTimeout(connection, 600))
				{
					command.Parameters.Add(new SqlParameter("OwnNetworkId", SqlDbType.Int)).Value = ownNetworkId;
					command.Parameters.Add(new SqlParameter("TrustedNetworkId", SqlDbType.Int)).Value = trustedNetworkId;
					connection.Open();
					command.CommandText = "[Export].[usp_GetExportDataForVARFile]";
					command.CommandType = CommandType.StoredProcedure;
					StringBuilder builder = new StringBuilder();
					using (SqlDataReader reader = command.ExecuteReader())
					{
						while (reader.Read())
						{
							AppendData(reader, builder);
						}
					}
					MemoryStream memoryStream = WriteDataToStream(builder);
					// The file name ignores the attribute name; both numbers are four hex digits,
					// so own 10 and trusted 300 give "000A012C.var".
					string name = string.Format("{0:X4}{1:X4}.var", ownNetworkNumber, trustedNetworkNumber);
					memoryStream.Position = 0;
					return new[] { new FileContainer(name, memoryStream) };

				}
			}
		}

		/// <summary>
		/// Добавление в файл экспорта уникальной сети
		/// </summary>
		/// <param name="reader">Данные о сети</param>
		/// <param name="sb">Строка файла экспорта, соответствующая одному вхождению варианта</param>
		private void AppendData(SqlDataReader reader, StringBuilder sb)
		{
			int networkNumber = reader.GetInt32(reader.GetOrdinal("NetworkNumber"));
			int innerNetworkIdentifier = reader.GetInt32(reader.GetOrdinal("InnerNetworkIdentifier"));
			int variantOrdinal = reader.GetOrdinal("Variant");
			// A null Variant becomes 0, which is written as a NUL character.
			int variant = !reader.IsDBNull(variantOrdinal) ? reader.GetInt32(variantOrdinal) : 0;

			// One record per row: four hex digits of network, four of inner identifier, a literal
			// '0', then the variant as one character. For example, 1, 2, variant 65 gives
			// "000100020A".
			sb.Append(string.Format("{0:X4}{1:X4}0", networkNumber, innerNetworkIdentifier));
			// The variant is cast straight to a char, so it should fit a single character of the
			// export encoding.
			sb.Append((char)variant);
		}

		private MemoryStream WriteDataToStream(StringBuilder sb)
		{
			MemoryStream memStream = new MemoryStream();
			var encoding = ExportCreator.ExportEncoding;
			BinaryWriter writer = new BinaryWriter(memStream, encoding);
			
			byte[] data = encoding.GetBytes(sb.ToString());
			writer.Write(data);

			// The imito is computed over the encoded bytes exactly as written and is appended
			// after them, so the file is the data followed by its checksum.
			byte[] imito = HashProvider.CalculateImito(data, (uint?)data.Length);
			writer.Write(imito);
			writer.Flush();
			memStream.Position = 0;
			return memStream;
		}
	}
}
