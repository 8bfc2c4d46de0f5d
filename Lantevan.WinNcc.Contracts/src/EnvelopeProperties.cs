namespace Lantevan.WinNcc.Contracts
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    /// <summary>
    /// The envelope properties.
    /// </summary>
    [Serializable]
    public class EnvelopeProperties : IDictionary<string, object>, IXmlSerializable
    {
        /// <summary>
        /// The property type.
        /// </summary>
        private const string PropertyType = "Type";

        /// <summary>
        /// The property value.
        /// </summary>
        private const string PropertyValue = "Value";

        /// <summary>
        /// The dictionary.
        /// </summary>
        private readonly IDictionary<string, object> dictionary;

        /// <summary>
        /// Initializes a new instance of the <see cref="EnvelopeProperties"/> class.
        /// </summary>
        public EnvelopeProperties()
        {
            this.dictionary = new Dictionary<string, object>();
        }

        /// <summary>
        /// The count.
        /// </summary>
        public int Count
        {
             get { return this.dictionary.Count; }
        }

        /// <summary>
        /// The is read only flag.
        /// </summary>
        public bool IsReadOnly
        {
             get { return this.dictionary.IsReadOnly; }
        }

        /// <summary>
        /// The keys.
        /// </summary>
        public ICollection<string> Keys
        {
             get { return this.dictionary.Keys; }
        }

        /// <summary>
        /// The values.
        /// </summary>
        public ICollection<object> Values
        {
             get { return this.dictionary.Values; }
        }

        /// <summary>
        /// The indexer property.
        /// </summary>
        /// <param name="key">
        ///     The key.
        /// </param>
        public object this[string key]
        {
            get
            {
                return this.dictionary[key];
            }

            set
            {
                this.dictionary[key] = value;
            }
        }

        /// <summary>
        /// The add.
        /// </summary>
        /// <param name="item">
        /// The item.
        /// </param>
        public void Add(KeyValuePair<string, object> item)
        {
            this.dictionary.Add(item);
        }

        /// <summary>
        /// The clear.
        /// </summary>
        public void Clear()
        {
            this.dictionary.Clear();
        }

        /// <summary>
        /// The contains.
        /// </summary>
        /// <param name="item">
        ///     The item.
        /// </param>
        public bool Contains(KeyValuePair<string, object> item)
        {
            // Compares keys only, so this reports true for a pair whose value differs from the
            // stored one, while Remove(item) below also compares the value.
            return this.dictionary.ContainsKey(item.Key);
        }

        /// <summary>
        /// The copy to.
        /// </summary>
        /// <param name="array">
        /// The array.
        /// </param>
        /// <param name="arrayIndex">
        /// The array index.
        /// </param>
        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
        {
            this.dictionary.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// The remove.
        /// </summary>
        /// <param name="item">
        ///     The item.
        /// </param>
        public bool Remove(KeyValuePair<string, object> item)
        {
            return this.dictionary.Remove(item);
        }

        /// <summary>
        /// The add.
        /// </summary>
        /// <param name="key">
        ///     The key.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        public void Add(string key, object value)
        {
            this.dictionary.Add(key, value);
        }

        /// <summary>
        /// The contains key.
        /// </summary>
        /// <param name="key">
        /// The key.
        /// </param>
        public bool ContainsKey(string key)
        {
            return this.dictionary.ContainsKey(key);
        }

        /// <summary>
        /// The remove.
        /// </summary>
        /// <param name="key">
        /// The key.
        /// </param>
        public bool Remove(string key)
        {
            return this.dictionary.Remove(key);
        }

        /// <summary>
        /// The try get value.
        /// </summary>
        /// <param name="key">
        /// The key.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        public bool TryGetValue(string key, out object value)
        {
            return this.dictionary.TryGetValue(key, out value);
        }

        /// <summary>
        /// Возвращает перечислитель, который осуществляет итерации по коллекции.
        /// </summary>
        /// <returns>
        /// Интерфейс <see cref="T:System.Collections.IEnumerator"/>, используемый для итерации по коллекции.
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.dictionary.GetEnumerator();
        }

        /// <summary>
        /// Возвращает перечислитель, выполняющий перебор элементов в коллекции.
        /// </summary>
        /// <returns>
        /// Объект <see cref="T:System.Collections.Generic.IEnumerator`1"/>, который можно использовать для перебора коллекции.
        /// </returns>
        /// <filterpriority>1</filterpriority>
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return this.dictionary.GetEnumerator();
        }

        /// <summary>
        /// The get schema.
        /// </summary>
        /// <returns>
        /// The <see cref="XmlSchema"/>.
        /// </returns>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// The read xml.
        /// </summary>
        /// <param name="reader">
        /// The reader.
        /// </param>
        public void ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            int depth = reader.Depth;
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }

            do
            {
                // The loop starts on the reader's current node, so the wrapper element itself is
                // examined first; elements without attributes, such as that wrapper, are skipped.
                if (reader.NodeType != XmlNodeType.Element)
                {
                    continue;
                }

                string key = reader.Name;

                if (!reader.HasAttributes)
                {
                    continue;
                }

                // Получаем из записи тип и значение элемента.
                string typeName = reader.GetAttribute(PropertyType);
                // Only named enums and simple non-object types are accepted, so the XML cannot
                // make the reader load an arbitrary type.
                var type = ResolvePropertyType(typeName);
                if (type == null)
                {
                    // An element without a Type attribute also reaches this exception, since a
                    // null name resolves to no type.
                    throw new XmlException(string.Format("Unsupported property type '{0}' for element '{1}'.", typeName, key));
                }

                string value = reader.GetAttribute(PropertyValue);

                // Enums are written as their int value, so they are read back through
                // Convert.ToInt32; enums whose values do not fit in an int overflow here.
                if (type.BaseType == typeof(Enum))
                {
                    // Парсим перечисления.
                    this.dictionary.Add(key, Enum.ToObject(type, Convert.ToInt32(value)));
                }
                else
                {
                    // ChangeType uses the current culture, while WriteXml uses ToString with the
                    // current culture too, so round trips hold only when both sides share a
                    // culture. A duplicate element name throws from Add.
                    this.dictionary.Add(key, Convert.ChangeType(value, type));
                }
            }
            while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth));

            if (reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth)
            {
                reader.Read();
            }
        }

        /// <summary>
        /// Resolves the type of a stored element: an enumeration or a simple convertible type.
        /// </summary>
        /// <param name="typeName">
        /// The type name.
        /// </param>
        /// <returns>
        /// The <see cref="Type"/>, or null when the name does not denote a supported type.
        /// </returns>
        private static Type ResolvePropertyType(string typeName)
        {
            // A comma means an assembly-qualified name; such names are refused so lookups stay
            // within mscorlib and the calling assembly.
            if (string.IsNullOrEmpty(typeName) || typeName.IndexOf(',') >= 0)
            {
                return null;
            }

            // Type.ToString on the writer side gives the full name, which Type.GetType resolves
            // here only for types in mscorlib or this assembly.
            var type = Type.GetType(typeName, false);
            if (type == null || type.IsGenericType)
            {
                return null;
            }

            if (type.IsEnum || Type.GetTypeCode(type) != TypeCode.Object)
            {
                return type;
            }

            return null;
        }

        /// <summary>
        /// The write xml.
        /// </summary>
        /// <param name="writer">
        /// The writer.
        /// </param>
        public void WriteXml(XmlWriter writer)
        {
            foreach (var element in this.dictionary)
            {
                // Keys become element names, so a key that is not a valid XML name makes the
                // writer throw.
                writer.WriteStartElement(element.Key);

                // В запись добавляем тип и само значение элемента   
                writer.WriteAttributeString(PropertyType, element.Value.GetType().ToString());

                // Unboxing to int succeeds only for int-based enums; any other underlying type
                // throws InvalidCastException here.
                if (element.Value is Enum)
                {
                    // Парсим перечисления.
                    writer.WriteAttributeString(PropertyValue, ((int)element.Value).ToString());
                }
                else if (element.Value is DateTime)
                {
                    var result = (DateTime)element.Value;
                    // The fixed format drops fractional seconds and the kind, so a value read back
                    // loses milliseconds and comes back as an unspecified-kind DateTime.
                    writer.WriteAttributeString(PropertyValue, result.ToString("yyyy-MM-dd HH:mm:ss"));
                }
                else
                {
                    // A null value throws NullReferenceException when GetType is called above, so
                    // null entries cannot be serialized.
                    writer.WriteAttributeString(PropertyValue, element.Value.ToString());
                }

                writer.WriteEndElement();
            }
        }
    }
}
