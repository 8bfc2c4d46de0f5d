using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.DosNccConverter.ParadoxReader
{
	/// <summary>
	/// Файл таблицы Paradox (.db): заголовок, описания полей и цепочка блоков данных.
	/// </summary>
	public class ParadoxFile : IDisposable
	{
		#region Class Attributes

		private readonly BinaryReader reader;
		private readonly Dictionary<int, DataBlock> blockCache = new Dictionary<int, DataBlock>();
		private ushort headerSize;
		private int blockSize;
		private ushort fileBlocks;
		private ushort firstBlock;

		#endregion

		#region Class Constructors/Destructors

		public ParadoxFile(string fileName)
			: this(new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
		{
		}

		public ParadoxFile(Stream stream)
		{
			reader = new BinaryReader(stream);
			ReadHeader();
		}

		#endregion

		#region Class Properties

		/// <summary>
		/// Кодировка строковых полей (кодовая страница DOS из заголовка, по умолчанию - кодировка справочников).
		/// </summary>
		public Encoding Encoding { get; private set; }

		public string[] FieldNames { get; private set; }

		internal FieldInfo[] FieldTypes { get; private set; }

		public ParadoxFileType FileType { get; private set; }

		public int RecordCount { get; private set; }

		public ushort RecordSize { get; private set; }

		#endregion

		#region class functions and procedures

		public void Dispose()
		{
			reader.Dispose();
		}

		/// <summary>
		/// Перебирает записи таблицы в порядке цепочки блоков данных.
		/// </summary>
		public IEnumerable<ParadoxRecord> Enumerate(Predicate<ParadoxRecord> where = null)
		{
			// Блоки нумеруются с 1, номер 0 завершает цепочку; счетчик защищает от зацикливания.
			int blockNumber = firstBlock;
			for (int passed = 0; blockNumber != 0 && passed < fileBlocks; passed++)
			{
				var block = GetBlock(blockNumber);
				for (int i = 0; i < block.RecordCount; i++)
				{
					if (where == null || where(block[i]))
						yield return block[i];
				}

				blockNumber = block.NextBlock;
			}
		}

		private DataBlock GetBlock(int blockNumber)
		{
			DataBlock block;
			if (!blockCache.TryGetValue(blockNumber, out block))
			{
				reader.BaseStream.Position = headerSize + (long)(blockNumber - 1) * blockSize;
				block = new DataBlock(this, reader);
				blockCache[blockNumber] = block;
			}

			return block;
		}

		private void ReadHeader()
		{
			var stream = reader.BaseStream;
			stream.Position = 0;
			RecordSize = reader.ReadUInt16();
			headerSize = reader.ReadUInt16();
			FileType = (ParadoxFileType)reader.ReadByte();
			blockSize = reader.ReadByte() * 0x400;
			RecordCount = reader.ReadInt32();
			stream.Position = 0x0C;
			fileBlocks = reader.ReadUInt16();
			firstBlock = reader.ReadUInt16();
			stream.Position = 0x21;
			int fieldCount = reader.ReadUInt16();
			stream.Position = 0x39;
			byte fileVersionId = reader.ReadByte();

			// Начиная с Paradox 4 у таблиц данных есть расширенный заголовок с кодовой страницей.
			int codePage = 0;
			if ((FileType == ParadoxFileType.DbFileIndexed || FileType == ParadoxFileType.DbFileNotIndexed) && fileVersionId >= 5)
			{
				stream.Position = 0x6A;
				codePage = reader.ReadUInt16();
				stream.Position = 0x78;
			}
			else
			{
				stream.Position = 0x58;
			}

			Encoding = codePage != 0 ? Encoding.GetEncoding(codePage) : EncodingHelper.GetDictionaryEncoding();

			FieldTypes = new FieldInfo[fieldCount];
			for (int i = 0; i < fieldCount; i++)
			{
				FieldTypes[i] = new FieldInfo(reader);
			}

			// Указатель на имя таблицы, указатели на имена полей и имя таблицы (261 байт с Paradox 7, иначе 79).
			stream.Position += 4 + 4 * fieldCount + (fileVersionId >= 0x0C ? 261 : 79);
			FieldNames = new string[fieldCount];
			for (int i = 0; i < fieldCount; i++)
			{
				var name = new List<byte>();
				for (byte b = reader.ReadByte(); b != 0; b = reader.ReadByte())
				{
					name.Add(b);
				}

				FieldNames[i] = Encoding.GetString(name.ToArray());
			}
		}

		#endregion
	}
}
