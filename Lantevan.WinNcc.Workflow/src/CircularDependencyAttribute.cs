using System;

namespace Lantevan.WinNcc.Workflow
{
    /// <summary>
    /// Атрибут, который указывает что свойство, используемое при сериализации модели,
    /// формирует циклическую зависимость при сериализации и его не нужно учитывать.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public sealed class CircularDependencyAttribute : Attribute
    {
    }
}
