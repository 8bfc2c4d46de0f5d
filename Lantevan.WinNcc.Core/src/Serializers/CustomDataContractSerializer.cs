/*
 * Implements the base class's stream hooks with DataContractSerializer: reading parses the string
 * through an XmlReader, and writing goes straight to the supplied stream.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;

namespace Lantevan.WinNcc.Core.Serializers
{
	/// <summary>
	/// Сериализация объектов с использованием DataContractSerializer
	/// </summary>
	public class CustomDataContractSerializer : BaseCustomSerializer
	{
		protected override T Deserialize<T>(System.IO.StringReader reader, IEnumerable<Type> knownTypes)
		{
			var serializer = this.GetSerializer<T>(knownTypes);
			return (T)serializer.ReadObject(XmlReader.Create(reader));

		}

		protected override void Serialize<T>(T deserializedObject, System.IO.Stream stream, IEnumerable<Type> knownTypes)
		{
			var serializer = this.GetSerializer<T>(knownTypes);
			serializer.WriteObject(stream, deserializedObject);
		}

		/// <summary>
		/// A new serializer for T and the given known types is built on every call; none is kept
		/// between calls.
		/// </summary>
		private DataContractSerializer GetSerializer<T>(IEnumerable<Type> knownTypes)
		{
			return new DataContractSerializer(typeof(T), knownTypes);
		}
	}
}
