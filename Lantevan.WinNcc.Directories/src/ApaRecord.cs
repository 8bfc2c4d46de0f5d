/*
 * Holds one subscriber-directory entry of seven values and renders it as a single space-separated
 * text line with fixed-width hex fields. Equals and GetHashCode use the same seven properties, so
 * equal records hash alike. FillFromNetworkNode fills only the two node numbers of an existing
 * record.
 */
using Lantevan.WinNcc.Directories.Data;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Directories
{
    public class ApaRecord : AbstractRecord
    {
        #region Properties

        public long CollectiveTypeIdentifier { get; set; }

        public short InnerNetworkIdentifier { get; set; }

        public string Name { get; set; }

        public short NetworkNumber { get; set; }

        public CollectiveType SignNetworkGroup { get; set; }

        public short UserInnerNetworkIdentifier { get; set; }

        public int UserNetworkIdentifier { get; set; }

        #endregion

        #region Overrides of Object

        /// <summary>
        /// Requires the exact same runtime type, so an instance of a derived class never equals an
        /// ApaRecord.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != GetType())
                return false;
            return Equals((ApaRecord)obj);
        }

        /// <summary>
        /// Sets only NetworkNumber and InnerNetworkIdentifier, and the other properties keep their
        /// values. In the default unchecked context the casts keep only the low 16 bits.
        /// </summary>
        public void FillFromNetworkNode(NetworkNode node)
        {
            NetworkNumber = (short)node.NetworkNumber;
            InnerNetworkIdentifier = (short)node.InnerNetworkIdentifier;
        }

        /// <summary>
        /// unchecked lets the repeated multiply-by-397 wrap instead of throwing, and a null Name
        /// contributes 0.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = (int)SignNetworkGroup;
                hashCode = (hashCode * 397) ^ CollectiveTypeIdentifier.GetHashCode();
                hashCode = (hashCode * 397) ^ NetworkNumber.GetHashCode();
                hashCode = (hashCode * 397) ^ InnerNetworkIdentifier.GetHashCode();
                hashCode = (hashCode * 397) ^ UserNetworkIdentifier;
                hashCode = (hashCode * 397) ^ UserInnerNetworkIdentifier.GetHashCode();
                hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
                return hashCode;
            }
        }
        #endregion

        /// <summary>
        /// Example: sign 1, type 0x1A, network 0x10, inner 2, user network 0x10, user inner 3 and
        /// Name "abc" give "0001 001A 001000020 00100003 abc". X4 is only a minimum width, so a
        /// value above 0xFFFF prints more digits and shifts every later column.
        /// </summary>
        public override string GetStringValue()
        {
            //Знак сети после ключа перезаписывается 2м символом(001->255), пробелы вставлены между полями
            return string.Format("{0:d4} {1:X4} {2:X4}{3:X4}0 {4:X4}{5:X4} {6}",
                (int)SignNetworkGroup, CollectiveTypeIdentifier, NetworkNumber, InnerNetworkIdentifier,
                UserNetworkIdentifier, UserInnerNetworkIdentifier, Name);
        }
        /// <summary>
        /// Called only after the null and type checks, so other is non-null. string.Equals treats
        /// two null names as equal.
        /// </summary>
        protected bool Equals(ApaRecord other)
        {
            return SignNetworkGroup == other.SignNetworkGroup
                && CollectiveTypeIdentifier == other.CollectiveTypeIdentifier
                && NetworkNumber == other.NetworkNumber
                && InnerNetworkIdentifier == other.InnerNetworkIdentifier
                && UserNetworkIdentifier == other.UserNetworkIdentifier
                && UserInnerNetworkIdentifier == other.UserInnerNetworkIdentifier
                && string.Equals(Name, other.Name);
        }
    }
}
