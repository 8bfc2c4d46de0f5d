/*
 * Holds one name/value pair stored as an XML "param" element with "name" and "value" attributes,
 * and gives it value equality over both strings, so equal pairs also share a hash code.
 */
using System.Xml.Serialization;

namespace Lantevan.WinNcc.Contracts.Terminal
{
    /// <summary>
    /// Класс, описывающий параметр профиля подключения
    /// </summary>
    [XmlType("param")]
    public class TerminalParameter
    {
        /// <summary>
        /// Имя параметра
        /// </summary>
        [XmlAttribute("name")]
        public string Name { get; set; }

        /// <summary>
        /// Значение параметра
        /// </summary>
        [XmlAttribute("value")]
        public string Value { get; set; }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // An exact type check, so an instance of a derived class never equals a plain
            // TerminalParameter.
            if (obj.GetType() != GetType())
                return false;

            return Equals((TerminalParameter)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null Name or Value contributes 0, and unchecked lets the multiply by 397 wrap
                // instead of throwing.
                return ((Name != null ? Name.GetHashCode() : 0) * 397) ^
                       (Value != null ? Value.GetHashCode() : 0);
            }
        }

        private bool Equals(TerminalParameter other)
        {
            return string.Equals(Name, other.Name) && string.Equals(Value, other.Value);
        }
    }
}
