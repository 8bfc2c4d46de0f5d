using System;

namespace Lantevan.WinNcc.NetworkExport
{
	/// <summary>
	/// Атрибут для указания параметров генерации файлов экспорта
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class NetworkExportAttribute : Attribute
	{
		/// <summary>
		/// Формат строки
		/// </summary>
		public string StringFormat { get; set; }

		/// <summary>
		/// Имя файла
		/// </summary>
		public string FileName { get; set; }

		/// <summary>
		/// Имя хранимой процедуры
		/// </summary>
		public string StoredProcedureName { get; set; }

		/// <summary>
		/// Признак того, что файл создается только для доверенной сети
		/// </summary>
		public bool OnlyForDependentNetwork { get; set; }
	}
}
