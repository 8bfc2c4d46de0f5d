using Lantevan.WinNcc.Directories.Data;

namespace Lantevan.WinNcc.Directories
{
    /// <summary>
    /// Класс, описывающий запись в таблице APC
    /// </summary>
    public class ApcRecord : AbstractRecord
    {
        /// <summary>
        /// Внутренний идентификатор объекта во внутренней сети в сети сети А
        /// </summary>
        public int IndColIdLeft { get; set; }

        /// <summary>
        /// Внутренний идентификатор объекта во внутренней  сети в сети сети Б
        /// </summary>
        public int IndColIdRight { get; set; }

        /// <summary>
        /// Номер сети в сети А
        /// </summary>
        public int NetworkIdLeft { get; set; }

        /// <summary>
        /// Номер сети в сети Б
        /// </summary>
        public int NetworkIdRight { get; set; }

        /// <summary>
        /// Equality requires the exact same runtime type, so a subclass instance never equals an
        /// ApcRecord.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != GetType())
                return false;
            return Equals((ApcRecord)obj);
        }

        /// <summary>
        /// Uses the same four fields as Equals, so equal records hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = NetworkIdLeft;
                hashCode = (hashCode * 397) ^ IndColIdLeft;
                hashCode = (hashCode * 397) ^ NetworkIdRight;
                hashCode = (hashCode * 397) ^ IndColIdRight;
                return hashCode;
            }
        }

        /// <summary>
        /// Получить строку-запись для записи в текстовый тайл
        /// </summary>
        public override string GetStringValue()
        {
            // Each id is written as at least four uppercase hex digits. For example, network 26
            // with object 5 and network 1 with object 2 gives "001A0005 00010002". Values above
            // 0xFFFF widen the field, which shifts every later column.
            return string.Format("{0:X4}{1:X4} {2:X4}{3:X4}", NetworkIdLeft, IndColIdLeft, NetworkIdRight, IndColIdRight);
        }

        protected bool Equals(ApcRecord other)
        {
            return NetworkIdLeft == other.NetworkIdLeft && IndColIdLeft == other.IndColIdLeft && NetworkIdRight == other.NetworkIdRight && IndColIdRight == other.IndColIdRight;
        }
    }
}
