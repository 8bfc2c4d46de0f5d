using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Directories
{
	/// <summary>
	/// Файл API*.TXT.
	/// </summary>
	public class ApiTxtFile : AafRecord
	{
		private readonly ApiBuilder builder;

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="ApiTxtFile"/>.
		/// </summary>
		/// <param name="builder">Построитель данных.</param>
		public ApiTxtFile(ApiBuilder builder)
		{
			this.builder = builder;
		}

		/// <summary>
		/// Тип словаря.
		/// </summary>
		public override DictionaryType DictionaryType
		{
			get
			{
				return DictionaryType.Api;
			}
		}

		/// <summary>
		/// Заполняет словарь.
		/// </summary>
		public override void Generate(NetworkNode node)
		{
			FileName = string.Format("API{0:X4}.TXT", node.InnerNetworkIdentifier);

			// A bracketed category header is written before a record whose category differs from
			// the previous one. Records must come grouped by category, or a category gets more
			// than one header.
			var categoryName = string.Empty;
			foreach (var record in builder.GetRecords(node.Id))
			{
				if (categoryName != record.Category)
				{
					categoryName = record.Category;
					Write("[" + record.Category + "]");
				}
				Write(record);
			}
		}
	}
}
