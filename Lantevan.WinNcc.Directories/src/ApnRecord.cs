/*
 * Describes one application entry and formats it as a single text line. The name column is always
 * widened to at least 50 characters, and for entries from another network it ends with that
 * network's decimal number. Equality and hashing cover every field except AppPrivR. Clone gives a
 * shallow copy that callers can change without altering the original's fields.
 */
using System;
using System.Text;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Directories.Data;

namespace Lantevan.WinNcc.Directories
{
    public class ApnRecord : AbstractRecord
    {
        #region Private Fields

        /// <summary>
        /// Defaults to true, so a new record is formatted as belonging to its own network until the
        /// flag is cleared.
        /// </summary>
        private bool isOwnNetworkRecord = true;

        #endregion

        #region Public Constructors

        public ApnRecord()
        {
            // Both markers start as spaces. If AppPrivL is later set to null it formats as
            // nothing, which makes the line one character shorter.
            AppPrivL = ' ';
            AppPrivR = ' ';
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Дополнительное условие на задачу
        /// </summary>
        public ApnAdditionalProperty AdditionalProperty { get; set; }

        /// <summary>
        /// Номер задачи
        /// </summary>
        public int AppId { get; set; }

        /// <summary>
        /// Левый приватный указатель
        /// </summary>
        public char? AppPrivL { get; set; }

        /// <summary>
        /// Правый приватный указатель
        /// </summary>
        public char AppPrivR { get; set; }

        public int Id { get; set; }

        public int InsideNetworkId { get; set; }

        /// <summary>
        /// Принадлежит ли приложение к своей сети
        /// </summary>
        public bool IsOwnNetworkRecord
        {
            get { return isOwnNetworkRecord; }
            set { isOwnNetworkRecord = value; }
        }

        /// <summary>
        /// Имя приложения
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Номер сети
        /// </summary>
        public int NetworkId { get; set; }

        /// <summary>
        /// Внутренний номер сервера
        /// </summary>
        public int OnServerId { get; set; }

        /// <summary>
        /// Номер сервера
        /// </summary>
        public int ServerId { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// MemberwiseClone copies the fields one level deep.
        /// </summary>
        public ApnRecord Clone()
        {
            return (ApnRecord)MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != GetType())
                return false;
            return Equals((ApnRecord)obj);
        }

        /// <summary>
        /// Mixes the same fields that Equals compares, so AppPrivR never affects the hash. A null
        /// Name or AdditionalProperty contributes 0.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = Id;
            hash = (hash * 397) ^ (Name != null ? Name.GetHashCode() : 0);
            hash = (hash * 397) ^ NetworkId;
            hash = (hash * 397) ^ isOwnNetworkRecord.GetHashCode();
            hash = (hash * 397) ^ InsideNetworkId;
            hash = (hash * 397) ^ ServerId;
            hash = (hash * 397) ^ OnServerId;
            hash = (hash * 397) ^ AppId;
            hash = (hash * 397) ^ AppPrivL.GetHashCode();
            hash = (hash * 397) ^ (AdditionalProperty != null ? AdditionalProperty.GetHashCode() : 0);
            return hash;
        }

        /// <summary>
        /// Layout: AppId in hex, both markers, the 50-character name column, NetworkId and
        /// InsideNetworkId in hex, a literal "0 0000", then NetworkId again, ServerId and
        /// OnServerId, all as four hex digits. Name must be non-null in both branches. Example: a
        /// foreign record with NetworkId 1234 shows "1234" in decimal at the end of the name column
        /// but "04D2" in both hex fields.
        /// </summary>
        public override string GetStringValue()
        {
            //пробелы вставлены в шаблоне строки между отдельными полями, так как
            //в поле имя есть пробелы, то указали в column='50' явно
            string name;
            // An own-network name is only padded, never cut, so a name longer than 50 characters
            // widens the line.
            if (IsOwnNetworkRecord)
                name = Name.PadRight(50);
            else
            {
                var additionalStr = new StringBuilder();
                int networkNumberLength = NetworkId.ToString().Length;
                // The column is 50 wide and ends with the decimal network number. Example: Name
                // "Mail" with NetworkId 1234 (4 digits) gives "Mail" plus 42 spaces plus "1234".
                if ((Name.Length + networkNumberLength) < 49)
                {
                    additionalStr.Append(Name);
                    additionalStr.Append(' ', 50 - Name.Length - networkNumberLength);
                }
                else
                {
                    // Too long to fit: keep the first 49 minus the digit-count characters, then
                    // one space and the number. Example: a 60-character name with NetworkId 1234
                    // keeps 45 characters, then " 1234", which makes 50. A sum of exactly 49 also
                    // lands here and keeps the whole name.
                    additionalStr.Append(Name, 0, 49 - networkNumberLength);
                    additionalStr.Append(' ');
                }
                additionalStr.Append(NetworkId);
                name = additionalStr.ToString();
            }
            //После ключа номер сети перезаписывается пятый символ строчки(255->255)
            return string.Format("{0} {1} {2} {3} {4}{5}0 0000{4}{6}{7}",
                AppId.ToString("X4"), AppPrivL, AppPrivR, name, NetworkId.ToString("X4"),
                InsideNetworkId.ToString("X4"), ServerId.ToString("X4"), OnServerId.ToString("X4"));
        }

        /// <summary>
        /// Проверяет соотв. имени и значению
        /// </summary>
        /// <param name="property">Название задачи</param>
        /// <param name="value">Значение</param>
        /// <returns>рез-т сравнения</returns>
        public bool HasProperty(AppliedTaskRegistrationPropertyName property, string value)
        {
            // Returns false when no additional property is set. Otherwise both the property name
            // and the value must match, and the value is compared ordinally and case-sensitively.
            return AdditionalProperty != null && AdditionalProperty.AdditionalPropertyName == property && AdditionalProperty.Value == value;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Static Equals on AdditionalProperty handles nulls on either side and otherwise defers to
        /// that type's Equals. AppPrivR is not compared, so records differing only there are equal.
        /// </summary>
        private bool Equals(ApnRecord other)
        {
            return Id == other.Id && String.Equals(Name, other.Name) && NetworkId == other.NetworkId &&
                   isOwnNetworkRecord.Equals(other.isOwnNetworkRecord) && InsideNetworkId == other.InsideNetworkId &&
                   ServerId == other.ServerId && OnServerId == other.OnServerId && AppId == other.AppId &&
                   AppPrivL == other.AppPrivL && Equals(AdditionalProperty, other.AdditionalProperty);
        }

        #endregion
    }
}
