/*
 * Implements the base class's stream hooks with XmlSerializer, creating a serializer for typeof(T)
 * on each call; reading parses the string via an XmlReader, and writing targets the supplied
 * stream.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Lantevan.WinNcc.Core.Serializers
{
	/// <summary>
	/// Сериализация объектов с использованием XmlSerializer
	/// </summary>
	public class CustomXmlSerializer : BaseCustomSerializer
	{
		protected override T Deserialize<T>(System.IO.StringReader reader, IEnumerable<Type> knownTypes)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			return (T)serializer.Deserialize(XmlReader.Create(reader));
		}

		protected override void Serialize<T>(T deserializedObject, System.IO.Stream stream, IEnumerable<Type> knownTypes)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			serializer.Serialize(stream, deserializedObject);
		}
	}
}
