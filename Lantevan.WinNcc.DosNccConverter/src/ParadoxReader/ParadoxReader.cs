/*
 * Two building blocks of a Paradox file reader: DataBlock reads a block header and its record
 * bytes from a BinaryReader and builds ParadoxRecord objects on first access. FieldInfo holds one
 * field's type and size, either read as two consecutive bytes or set directly.
 */
using System;
using System.IO;

namespace Lantevan.WinNcc.DosNccConverter.ParadoxReader
{
	#region ParadoxDataBlock

	#region Class Variables

	internal class DataBlock
	{
		#region Class Attributes

		private readonly Int16 addDataSize;
		private readonly ParadoxRecord[] recordCache;
		private UInt16 blockNumber;
		private UInt16 nextBlock;

        #endregion

        #region Class Properties

        public byte[] Data { get; set; }
        public ParadoxFile File { get; set; }
        public UInt16 NextBlock { get { return nextBlock; } }
        public int RecordCount { get; private set; }

        #endregion
        #region class functions and procedures
        public DataBlock(ParadoxFile file, BinaryReader reader)
        {
            File = file;
            nextBlock = reader.ReadUInt16();
            blockNumber = reader.ReadUInt16();
            addDataSize = reader.ReadInt16();
            // addDataSize is the record bytes minus one record: with RecordSize 20 and addDataSize
            // 40 this gives 3 records and 60 bytes read, while addDataSize -20 gives -1 + 1 = 0
            // records and an empty Data.
            RecordCount = (addDataSize / file.RecordSize) + 1;
            Data = reader.ReadBytes(RecordCount * file.RecordSize);
            // The cache has one slot per byte of Data, so every index from 0 to RecordCount - 1
            // fits.
            recordCache = new ParadoxRecord[Data.Length];
        }

        public ParadoxRecord this[int recordIndex]
        {
            get
            {
                // A record is created on first access and the same instance is returned on later
                // lookups.
                if (recordCache[recordIndex] == null)
                    recordCache[recordIndex] = new ParadoxRecord(this, recordIndex);

                return recordCache[recordIndex];
            }
        }
        #endregion

        #endregion
	}


	#endregion
	
	#region ParadoxFieldInfo

	#region Class Variables
	internal class FieldInfo
	{
		#region Class Properties

		public byte FieldSize { get; set; }

        public ParadoxFieldTypes FieldType { get; set; }

        #endregion
        #region Class Constructors/Destructors

		public FieldInfo(ParadoxFieldTypes fieldType, byte fieldSize)
		{
			FieldType = fieldType;
			FieldSize = fieldSize;
		}

		public FieldInfo(BinaryReader reader)
		{
			// The type byte is read before the size byte; this order must match the layout of the
			// field descriptors in the file.
			FieldType = (ParadoxFieldTypes)reader.ReadByte();
			FieldSize = reader.ReadByte();
		}
		#endregion

	}


	#endregion

	#endregion
}
