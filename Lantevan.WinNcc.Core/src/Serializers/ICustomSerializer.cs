/*
 * Converts objects of type T to and from strings; knownTypes optionally lists extra types and
 * defaults to null.
 */
namespace Lantevan.WinNcc.Core.Serializers
{
    using System;
    using System.Collections.Generic;

    public interface ICustomSerializer
    {
        T Deserialize<T>(string serializedObject, IEnumerable<Type> knownTypes = null);
        string Serialize<T>(T deserializedObject, IEnumerable<Type> knownTypes = null);
    }
}
