using System;

namespace Lantevan.WinNcc.Edm.Attributes
{
    /// <summary>
    /// Аттрибут для объекта, класс которого должен реализовывать интерфейс IVirtualEdmContext
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class VirtualEdmPropertyAttribute
        : Attribute
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="virtualPropertyName">Имя свойства, получаемое при отсутствии пути свойства привязанного объекта</param>
        /// <param name="propertyPath">Путь к свойству привязанного объекта, в случае отсутствия - получаемся значения свойства при помощи virtualPropertyName</param>
        public VirtualEdmPropertyAttribute(string virtualPropertyName, string propertyPath)
        {
            // Both values are stored as given. Per the parameter docs, when propertyPath is
            // missing the value is taken through virtualPropertyName. The attribute can be applied
            // several times to one class.
            VirtualPropertyName = virtualPropertyName;
            PropertyPath = propertyPath;
        }

        /// <summary>
        /// Путь к свойству привязанного объекта
        /// </summary>
        public string PropertyPath { private set; get; }

        /// <summary>
        /// Имя свойства привязанного объекта
        /// </summary>
        public string VirtualPropertyName { private set; get; }
    }
}
