using System.Collections.Generic;
using System.Data;


namespace Lantevan.WinNcc.Journals
{
	/// <summary>
	/// Интерфейс источника данных для журнала.
	/// </summary>
	public interface IJournalSource
	{
		/// <summary>
		/// Возвращает список колонок источника данных.
		/// </summary>
		IDictionary<string, SqlDbType> Columns { get; }

		/// <summary>
		/// Возвращает имя источника данных.
		/// </summary>
		string Name { get; }
	}
}
