/*
 * String metadata that converts implicitly to and from string. It compares equal by text, either
 * with another instance or with a plain string, and GetHashCode hashes the text so equal instances
 * hash alike.
 */
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Metadata
{
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    public class StringMetadata : GenericMetadata<string>
    {
        public StringMetadata()
        { 
        }

        public StringMetadata(string value) : base(value)
        {
        }

        public static implicit operator string(StringMetadata stringMetadata)
        {
            return stringMetadata.Value;
        }

        /// <summary>
        /// Builds a new wrapper on each conversion, so a null string yields an instance whose Value
        /// is null.
        /// </summary>
        public static implicit operator StringMetadata(string value)
        {
            return new StringMetadata { Value = value };
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // A plain string matches when its text equals Value; when Value is null this
            // comparison returns false.
            if (obj.GetType() == typeof(string))
            {
                return obj.Equals(Value);
            }

            var other = obj as StringMetadata;

            if (other != null)
            {
                // Two null values compare equal. GetHashCode returns zero when Value
                // is null.
                return string.Equals(other.Value, Value);
            }

            return false;
        }

        public override int GetHashCode()
        {
            return Value == null ? 0 : Value.GetHashCode();
        }

        public override string ToString()
        {
            return Value;
        }
    }
}
