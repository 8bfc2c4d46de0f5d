using System;
using System.Collections.Generic;
using System.IO;

namespace Lantevan.WinNcc.Core.Serializers
{
	/// <summary>
	/// Базовый сериалайзер
	/// </summary>
	public abstract class BaseCustomSerializer : ICustomSerializer
	{
		/// <summary>
		/// Метод для десериализации объектов
		/// </summary>
		/// <typeparam name="T">Тип объекта. в который десериализуем</typeparam>
		/// <param name="serializedObject">Сериализованный объект в виде строки</param>
		/// <param name="knownTypes">Известные типы</param>
		/// <returns>Объект нужного типа. либо null, если преобразовать не удалось</returns>
		public T Deserialize<T>(string serializedObject, IEnumerable<Type> knownTypes = null)
		{
			// The reader is disposed after deserialization. A null string throws
			// ArgumentNullException from StringReader.
			using (var reader = new System.IO.StringReader(serializedObject))
			{
				return this.Deserialize<T>(reader, knownTypes);
			}
		}

		/// <summary>
		/// Метод для сериализации объектов
		/// </summary>
		/// <typeparam name="T">Тип объекта</typeparam>
		/// <param name="deserializedObject">Десериализованный объект</param>
		/// <param name="knownTypes">Известные типы</param>
		/// <returns>Сериализованный объект в виде строки</returns>
		public string Serialize<T>(T deserializedObject, IEnumerable<Type> knownTypes = null)
		{
			// A new pool manager is created on every call, so buffers are never reused between
			// calls.
			var recyclableMemoryStreamManager = new Microsoft.IO.RecyclableMemoryStreamManager();
			using (var memoryStream = recyclableMemoryStreamManager.GetStream())
			{
				this.Serialize(deserializedObject, memoryStream, knownTypes);
				// The reader takes ownership of the stream and closes it. It must rewind before
				// reading because Serialize leaves the position at the end.
				using (var reader = new StreamReader(memoryStream))
				{
					// The reader detects the encoding from the byte-order mark and otherwise falls
					// back to UTF-8.
					memoryStream.Position = 0;
					return reader.ReadToEnd();
				}
			}
		}

		/// <summary>
		/// Десериализация
		/// </summary>
		/// <typeparam name="T">Тип объекта</typeparam>
		/// <param name="stream">Поток, откуда берём сериализованный объект</param>
		/// <param name="knownTypes">Известные типы</param>
		/// <returns>Объект нужного типа</returns>
		protected abstract T Deserialize<T>(StringReader stream, IEnumerable<Type> knownTypes);

		/// <summary>
		/// Сериализация
		/// </summary>
		/// <typeparam name="T">Тип объекта</typeparam>
		/// <param name="deserializedObject">Объект, который хотим сериализовать</param>
		/// <param name="stream">Поток, куда сохраняем сериализованных объект</param>
		/// <param name="knownTypes">Известные типы</param>
		protected abstract void Serialize<T>(T deserializedObject, Stream stream, IEnumerable<Type> knownTypes);
	}
}
