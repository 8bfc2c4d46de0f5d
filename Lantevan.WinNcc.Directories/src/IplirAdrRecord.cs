/*
 * Holds one IPLIR address line made of an address, a fixed "17" token, an optional
 * configuration-type prefix and a field. The configuration type can be set only through the
 * constructor, and equality and hashing use all three values.
 */
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Directories.Data;

namespace Lantevan.WinNcc.Directories
{
    public class IplirAdrRecord : AbstractRecord
    {
        #region Public constructors

        /// <summary>
        /// The constructor is the only place the configuration type is assigned, since its property
        /// is private.
        /// </summary>
        public IplirAdrRecord(string address, string recordField, ConfigurationType configurationType)
        {
            Address = address;
            RecordField = recordField;
            ConfigurationType = configurationType;
        }

        #endregion Public constructors


        #region Public methods

        /// <summary>
        /// The enum is formatted by its member name; a value that is not a defined member prints as
        /// its number.
        /// </summary>
        public override string GetStringValue()
        {
            // With Any the line is "address 17 field". Otherwise the enum member name and a
            // colon go before the field.
            return ConfigurationType == ConfigurationType.Any
                       ? Address + " 17 " + RecordField
                       : Address + " 17 " + ConfigurationType + ":" + RecordField;
        }
        #endregion

        #region Public properties

        public string Address { get; set; }
        public string RecordField { get; set; }
        /// <summary>
        /// Private, so after construction only this class can change it, yet it still takes part in
        /// Equals and GetHashCode.
        /// </summary>
        private ConfigurationType ConfigurationType { get; set; }

        #endregion Public properties

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != GetType())
                return false;
            return Equals((IplirAdrRecord)obj);
        }

        /// <summary>
        /// Uses the same three values as Equals, and a null string contributes 0.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = Address != null ? Address.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ (RecordField != null ? RecordField.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (int)ConfigurationType;
                return hashCode;
            }
        }

        /// <summary>
        /// Compares strings ordinally and case-sensitively; two null addresses or fields count as
        /// equal.
        /// </summary>
        private bool Equals(IplirAdrRecord other)
        {
            return string.Equals(Address, other.Address) && string.Equals(RecordField, other.RecordField) && ConfigurationType == other.ConfigurationType;
        }
    }
}
