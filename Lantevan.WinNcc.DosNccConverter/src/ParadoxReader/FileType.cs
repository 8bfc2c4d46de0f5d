namespace Lantevan.WinNcc.DosNccConverter.ParadoxReader
{
    /// <summary>
    /// Type of the table file (even if it is Xnn or Ynn).
    /// </summary>
    public enum ParadoxFileType : byte
    {
        //PX table
        DbFileIndexed = 0x00,
        /// <summary>
        /// The primary index file of a table.
        /// </summary>
        PxFile = 0x01,

        //DB table
        DbFileNotIndexed = 0x02,
        /// <summary>
        /// Secondary index files; the Inc and NonInc names tell incremental from non-incremental
        /// ones.
        /// </summary>
        XnnFileNonInc = 0x03,
        YnnFile = 0x04,
        XnnFileInc = 0x05,

        /// <summary>
        /// Same kinds of file as the Xnn and Ynn entries, for Xgn and Ygn files.
        /// </summary>
        XgnFileNonInc = 0x06,
        YgnFile = 0x07,
        XgnFileInc = 0x08,
    }

    /// <summary>
    /// The byte value is the field type code stored in the table header.
    /// </summary>
    public enum ParadoxFieldTypes : byte
    {
        Alpha = 0x01,
        Date = 0x02,
        Short = 0x03,
        Long = 0x04,
        Currency = 0x05,
        Number = 0x06,
        Logical = 0x09,
        MemoBLOb = 0x0c,
        BLOb = 0x0d,
        FmtMemoBLOb = 0x0e,
        OLE = 0x0f,
        Graphic = 0x10,
        Time = 0x14,
        Timestamp = 0x15,
        AutoInc = 0x16,
        BCD = 0x17,
        Bytes = 0x18,
    };
}
