using System;

namespace Lantevan.WinNcc.DosNccConverter
{
	/// <summary>
	/// Several of these may sit on one loader class, one per table pair, and a subclass does not
	/// pick them up from its base.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
	public class DataLoaderFromParadoxAttribute : Attribute
	{
		public DataLoaderFromParadoxAttribute()
		{
		}

		public bool IsOptional { get; set; }

		/// <summary>
		/// Имя таблицы для чтения из DOS-таблицы.
		/// </summary>
		public string ParadoxTableName { get; set; }

		/// <summary>
		/// Имя таблицы для записи в SQL-таблицу.
		/// </summary>
		public string SqlTableName { get; set; }
	}
}
