using System;
using System.Collections.Generic;
using System.Data;

namespace Lantevan.WinNcc.DosNccConverter.ParadoxReader
{
	/// <summary>
	/// Читатель записей таблицы Paradox в виде <see cref="IDataReader"/> (для SqlBulkCopy); столбцы - поля таблицы.
	/// </summary>
	public class ParadoxDataReader : IDataReader
	{
		#region Class Attributes

		private readonly ParadoxFile file;
		private readonly IEnumerator<ParadoxRecord> enumerator;
		private bool isClosed;

		#endregion

		#region Class Constructors/Destructors

		/// <summary>
		/// The reader does not own the file. Dispose releases only the record enumerator, so
		/// whoever opened the file must dispose it.
		/// </summary>
		public ParadoxDataReader(ParadoxFile file, IEnumerable<ParadoxRecord> records)
		{
			this.file = file;
			// Records are pulled from the sequence one at a time as Read advances, so each reader
			// enumerates the sequence once.
			enumerator = records.GetEnumerator();
		}

		#endregion

		#region IDataReader

		/// <summary>
		/// Имена столбцов; наследник может выдавать записи в других столбцах.
		/// </summary>
		protected virtual string[] Names => file.FieldNames;

		/// <summary>
		/// Значения столбцов текущей записи.
		/// </summary>
		protected virtual object[] CurrentValues => enumerator.Current.DataValues;

		public int Depth => 0;
		public int FieldCount => Names.Length;
		public bool IsClosed => isClosed;
		public int RecordsAffected => -1;
		public object this[int i] => GetValue(i);
		public object this[string name] => GetValue(GetOrdinal(name));

		public void Close()
		{
			isClosed = true;
		}

		public void Dispose()
		{
			Close();
			enumerator.Dispose();
		}

		/// <summary>
		/// After Close, Read returns false even when records remain. The enumerator itself is
		/// released only by Dispose.
		/// </summary>
		public bool Read() => !isClosed && enumerator.MoveNext();
		public bool NextResult() => false;
		public DataTable GetSchemaTable() => throw new NotSupportedException();
		public IDataReader GetData(int i) => throw new NotSupportedException();
		public string GetName(int i) => Names[i];
		public string GetDataTypeName(int i) => file.FieldTypes[i].FieldType.ToString();

		/// <summary>
		/// Types follow file.FieldTypes rather than Names, so a derived class that changes the
		/// columns must override this too. They match the values ParadoxRecord produces, with
		/// byte[] for every other field type.
		/// </summary>
		public virtual Type GetFieldType(int i)
		{
			switch (file.FieldTypes[i].FieldType)
			{
				case ParadoxFieldTypes.Alpha: return typeof(string);
				case ParadoxFieldTypes.Logical: return typeof(bool);
				case ParadoxFieldTypes.Short: return typeof(short);
				case ParadoxFieldTypes.Long:
				case ParadoxFieldTypes.AutoInc: return typeof(int);
				case ParadoxFieldTypes.Number:
				case ParadoxFieldTypes.Currency: return typeof(double);
				case ParadoxFieldTypes.Date:
				case ParadoxFieldTypes.Timestamp: return typeof(DateTime);
				case ParadoxFieldTypes.Time: return typeof(TimeSpan);
				default: return typeof(byte[]);
			}
		}

		public int GetOrdinal(string name)
		{
			// Names are compared case-insensitively and the first match wins. An unknown name
			// throws, as the IDataRecord contract expects.
			int index = Array.FindIndex(Names, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
			if (index < 0)
				throw new IndexOutOfRangeException(name);
			return index;
		}

		/// <summary>
		/// Empty fields are held as null and returned as DBNull.Value, the form SqlBulkCopy writes
		/// as NULL.
		/// </summary>
		public object GetValue(int i) => CurrentValues[i] ?? DBNull.Value;

		public int GetValues(object[] values)
		{
			// A shorter array receives only the first values. The return value is the number of
			// values copied.
			int count = Math.Min(values.Length, FieldCount);
			for (int i = 0; i < count; i++)
				values[i] = GetValue(i);
			return count;
		}

		public bool IsDBNull(int i) => CurrentValues[i] == null;
		public bool GetBoolean(int i) => Convert.ToBoolean(GetValue(i));
		public byte GetByte(int i) => Convert.ToByte(GetValue(i));
		public char GetChar(int i) => Convert.ToChar(GetValue(i));
		public DateTime GetDateTime(int i) => Convert.ToDateTime(GetValue(i));
		public decimal GetDecimal(int i) => Convert.ToDecimal(GetValue(i));
		public double GetDouble(int i) => Convert.ToDouble(GetValue(i));
		public float GetFloat(int i) => Convert.ToSingle(GetValue(i));
		public Guid GetGuid(int i) => (Guid)GetValue(i);
		public short GetInt16(int i) => Convert.ToInt16(GetValue(i));
		public int GetInt32(int i) => Convert.ToInt32(GetValue(i));
		public long GetInt64(int i) => Convert.ToInt64(GetValue(i));
		public string GetString(int i) => Convert.ToString(GetValue(i));

		public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) => throw new NotSupportedException();
		public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length) => throw new NotSupportedException();

		#endregion
	}
}
