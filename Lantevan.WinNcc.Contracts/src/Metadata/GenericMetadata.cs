/*
 * Generic holder for one typed metadata value, serialized as Value and returned boxed by GetValue;
 * subclasses fix T.
 */
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Metadata
{
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    public class GenericMetadata<T> : BaseMetadata
    {
        public GenericMetadata(T value)
        {
            Value = value;
        }

        /// <summary>
        /// Leaves Value at default(T).
        /// </summary>
        public GenericMetadata()
        {
        }

        [DataMember]
        public T Value { get; set; }

        public override object GetValue()
        {
            return Value;
        }
    }
}
