/*
 * Holds one node-map entry that is written only as a fixed 63-byte binary block; asking for its
 * text form throws. CompareMapData is a static comparison for ordering such records. It puts
 * records with a positive StationType first and orders the others by the two low bytes of
 * NumberOnCoordinator.
 */
using System;
using System.Text;
using Lantevan.WinNcc.Directories.Data;

namespace Lantevan.WinNcc.Directories
{
    /// <summary>
    ///     Запись файла NODEMAP.NMP
    /// </summary>
    public class NodeMapRecord : AbstractRecord
    {
        #region Public properties

        public int CoordinatorId { get; set; }

        public int CoordinatorNumberInNetwork { get; set; }

        public int Id { get; set; }

        public int InnerNetworkId { get; set; }

        public string Name { get; set; }

        public int NetworkId { get; set; }

        public int NumberOnCoordinator { get; set; }

        public short StationType { get; set; }

        #endregion Public properties

        /// <summary>
        /// Records with the same InnerNetworkId compare equal before anything else is checked. A
        /// positive StationType sorts ahead of zero or negative ones, and among positive types 2
        /// sorts after the others. Otherwise the low byte of NumberOnCoordinator is the major key.
        /// Example: 0x0102 against 0x0201 compares low bytes 0x02 against 0x01 and returns 1. Bits
        /// above the second byte are ignored.
        /// </summary>
        public static int CompareMapData(NodeMapRecord left, NodeMapRecord right)
        {
            if (left.InnerNetworkId == right.InnerNetworkId)
            {
                return 0;
            }

            if (left.StationType > 0)
            {
                if (right.StationType > 0)
                {
                    if (right.StationType == 2 && left.StationType != 2)
                    {
                        return -1;
                    }

                    if (left.StationType == 2 && right.StationType != 2)
                    {
                        return 1;
                    }

                    return 0;
                }

                return -1;
            }

            if (right.StationType > 0)
            {
                return 1;
            }

            byte leftFirstByte = (byte)(left.NumberOnCoordinator & 0xFF);
            byte leftSecondByte = (byte)((left.NumberOnCoordinator >> 8) & 0xFF);

            byte rightFirstByte = (byte)(right.NumberOnCoordinator & 0xFF);
            byte rightSecondByte = (byte)((right.NumberOnCoordinator >> 8) & 0xFF);

            if (leftFirstByte < rightFirstByte)
                return -1;

            if (leftFirstByte > rightFirstByte)
                return 1;
            if (leftSecondByte < rightSecondByte)
                return -1;

            if (leftSecondByte > rightSecondByte)
                return 1;
            return 0;
        }
        /// <summary>
        ///     Возвращает набор байт, формирующих запись.
        /// </summary>
        /// <returns>Набор байт, формирующих запись.</returns>
        public override byte[] GetBytes(Encoding encoding)
        {
            // Byte layout: 0–1 StationType, 2–3 NumberOnCoordinator, 4–5
            // CoordinatorNumberInNetwork, 6–7 NetworkId, 8–9 zero, 10–11 InnerNetworkId, 12 name
            // length, 13–62 name. Each int field is cut to its first two bytes, which are the low
            // bytes in little-endian order. Id and CoordinatorId are not written.
            var dataBlock = new byte[63];
            Array.Copy(BitConverter.GetBytes(StationType), 0, dataBlock, 0, 2);
            Array.Copy(BitConverter.GetBytes(NumberOnCoordinator), 0, dataBlock, 2, 2);
            Array.Copy(BitConverter.GetBytes(CoordinatorNumberInNetwork), 0, dataBlock, 4, 2);
            Array.Copy(BitConverter.GetBytes(NetworkId), 0, dataBlock, 6, 2);
            Array.Copy(BitConverter.GetBytes(0), 0, dataBlock, 8, 2);
            Array.Copy(BitConverter.GetBytes(InnerNetworkId), 0, dataBlock, 10, 2);
            // Stores only the low byte of Name.Length. Example: "Hub" gives 3, followed by "Hub"
            // and 47 spaces. Name must not be null.
            Array.Copy(BitConverter.GetBytes(Name.Length), 0, dataBlock, 12, 1);
            // The name is padded to 50 characters and exactly 50 encoded bytes are copied. Longer
            // names are cut to those bytes, and an encoding yielding fewer than 50 bytes makes the
            // copy throw.
            Array.Copy(encoding.GetBytes(string.Format("{0,-50}", Name)), 0, dataBlock, 13, 50);

            return dataBlock;
        }

        /// <summary>
        ///     Возвращает строковое представление записи.
        /// </summary>
        /// <returns>Строковое представление записи.</returns>
        public override string GetStringValue()
        {
            // The record has no text form, so it can only be written through GetBytes.
            throw new InvalidOperationException();
        }
    }
}
