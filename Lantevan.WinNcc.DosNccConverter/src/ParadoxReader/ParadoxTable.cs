using System.IO;

namespace Lantevan.WinNcc.DosNccConverter.ParadoxReader
{
	/// <summary>
	/// Таблица Paradox, открытая по папке БД и имени таблицы (файл &lt;имя&gt;.db).
	/// </summary>
	public class ParadoxTable : ParadoxFile
	{
		public ParadoxTable(string dbPath, string tableName)
			: base(Path.Combine(dbPath, tableName + ".db"))
		{
			TableName = tableName;
		}

		public string TableName { get; private set; }
	}
}
