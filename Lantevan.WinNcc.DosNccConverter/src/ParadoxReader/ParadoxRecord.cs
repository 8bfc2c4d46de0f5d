using System;

namespace Lantevan.WinNcc.DosNccConverter.ParadoxReader
{
	/// <summary>
	/// Запись таблицы Paradox внутри блока данных.
	/// </summary>
	public class ParadoxRecord
	{
		#region Class Attributes

		private readonly DataBlock block;
		private readonly int recordIndex;
		/// <summary>
		/// Values are decoded once, on first access. Later reads return the same array, so changes
		/// to its elements persist.
		/// </summary>
		private object[] dataValues;

		#endregion

		#region Class Constructors/Destructors

		internal ParadoxRecord(DataBlock block, int recordIndex)
		{
			this.block = block;
			this.recordIndex = recordIndex;
		}

		#endregion

		#region Class Properties

		/// <summary>
		/// Значения полей записи; пустое поле - null.
		/// </summary>
		public object[] DataValues
		{
			get
			{
				if (dataValues == null)
				{
					var file = block.File;
					dataValues = new object[file.FieldTypes.Length];
					// With RecordSize 20, record 2 starts at byte 40.
					int offset = recordIndex * file.RecordSize;
					for (int i = 0; i < dataValues.Length; i++)
					{
						var field = file.FieldTypes[i];
						var data = new byte[field.FieldSize];
						Array.Copy(block.Data, offset, data, 0, data.Length);
						offset += data.Length;
						dataValues[i] = ConvertField(field.FieldType, data, file);
					}
				}

				return dataValues;
			}
		}

		#endregion

		#region class functions and procedures

		private static object ConvertField(ParadoxFieldTypes fieldType, byte[] data, ParadoxFile file)
		{
			if (fieldType == ParadoxFieldTypes.Alpha)
			{
				// Alpha text ends at the first zero byte or fills the whole width. A zero-length
				// value becomes null.
				int length = Array.IndexOf(data, (byte)0);
				length = length < 0 ? data.Length : length;
				return length == 0 ? null : file.Encoding.GetString(data, 0, length);
			}

			if (Array.TrueForAll(data, b => b == 0))
			{
				return null;
			}

			// Числа хранятся старшим байтом вперед с инвертированным знаковым битом.
			switch (fieldType)
			{
				case ParadoxFieldTypes.Logical:
					return data[0] != 0x80;
				case ParadoxFieldTypes.Short:
					// Example: bytes 80 05 give 5, and bytes 7F FF give -1.
					return (short)(((data[0] ^ 0x80) << 8) | data[1]);
				case ParadoxFieldTypes.Long:
				case ParadoxFieldTypes.AutoInc:
				case ParadoxFieldTypes.Date:
				case ParadoxFieldTypes.Time:
					// Example: bytes 80 00 00 01 give 1.
					int value = ((data[0] ^ 0x80) << 24) | (data[1] << 16) | (data[2] << 8) | data[3];
					if (fieldType == ParadoxFieldTypes.Date)
						return new DateTime(1, 1, 1).AddDays(value - 1);
					if (fieldType == ParadoxFieldTypes.Time)
						return TimeSpan.FromMilliseconds(value);
					return value;
				case ParadoxFieldTypes.Number:
				case ParadoxFieldTypes.Currency:
				case ParadoxFieldTypes.Timestamp:
					// Положительные числа хранятся с установленным старшим битом, отрицательные - с инвертированными битами.
					var bytes = (byte[])data.Clone();
					for (int i = 0; i < bytes.Length; i++)
						bytes[i] = (data[0] & 0x80) != 0 ? (i == 0 ? (byte)(bytes[i] ^ 0x80) : bytes[i]) : (byte)~bytes[i];
					// BitConverter reads in host byte order, so reversing the big-endian bytes
					// assumes a little-endian host.
					Array.Reverse(bytes);
					double number = BitConverter.ToDouble(bytes, 0);
					if (fieldType == ParadoxFieldTypes.Timestamp)
						return new DateTime(1, 1, 1).AddMilliseconds(number).AddDays(-1);
					return number;
				default:
					// Any other type is returned as its raw bytes, which matches byte[] in
					// ParadoxDataReader.GetFieldType.
					return data;
			}
		}

		#endregion
	}
}
