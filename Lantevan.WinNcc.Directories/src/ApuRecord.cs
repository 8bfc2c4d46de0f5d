using System;
using Lantevan.WinNcc.Directories.Data;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Directories
{
    /// <summary>
    /// Класс, описывающий запись в таблице APU
    /// </summary>
    public class ApuRecord : AbstractRecord
    {
        /// <summary>
        /// Идентификатор объекта связи
        /// </summary>
        public int CollectiveId { get; set; }

        /// <summary>
        /// Имя объекта связи
        /// </summary>
        public string CollectiveName { get; set; }

        /// <summary>
        /// Id is not written to the text line, but it does take part in equality and hashing.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Тип объекта связи
        /// </summary>
        public int IndColTypeId { get; set; }

        /// <summary>
        /// Внутренний идентификатор сети, в которой находятся АП
        /// </summary>
        public int InsideNetworkId { get; set; }

        /// <summary>
        /// Номер сети
        /// </summary>
        public int NetworkId { get; set; }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != GetType())
                return false;
            return Equals((ApuRecord)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = Id;
                hashCode = (hashCode * 397) ^ NetworkId;
                hashCode = (hashCode * 397) ^ InsideNetworkId;
                hashCode = (hashCode * 397) ^ CollectiveId;
                hashCode = (hashCode * 397) ^ IndColTypeId;
                hashCode = (hashCode * 397) ^ (CollectiveName != null ? CollectiveName.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <summary>
        /// Получить строку-запись для записи в текстовый тайл
        /// </summary>
        public override string GetStringValue()
        {
            // Only the network, inner network, type and name are written. The fixed "0000" prefix
            // and the trailing "0" after the inner id are literal. Example: 1, 2, 3, "Ops" gives
            // "0000 000100020 0003 Ops".
            return string.Format("0000 {0:X4}{1:X4}0 {2:X4} {3}", this.NetworkId, this.InsideNetworkId, this.IndColTypeId, this.CollectiveName);
        }

        /// <summary>
        /// Records with the same output line can still be unequal if Id or CollectiveId differ.
        /// </summary>
        protected bool Equals(ApuRecord other)
        {
            return Id == other.Id && NetworkId == other.NetworkId && InsideNetworkId == other.InsideNetworkId && CollectiveId == other.CollectiveId && IndColTypeId == other.IndColTypeId && string.Equals(CollectiveName, other.CollectiveName);
        }
    }
}
