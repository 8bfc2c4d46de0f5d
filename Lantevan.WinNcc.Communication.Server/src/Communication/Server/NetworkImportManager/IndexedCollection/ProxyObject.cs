using System;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.IndexedCollection
{
    /// <summary>
    /// Позволяет хранить ссылочный объект с именем свойства, по которому он проиндексирован.
    /// </summary>
    public class ProxyObject
    {
        /// <summary>
        /// Имя свойства, по которому проиндексирован объект.
        /// </summary>
        private readonly string propertyName;

        /// <summary>
        /// Объект с искомым свойством.
        /// </summary>
        private readonly object sourceObject;

        /// <summary>
        /// Создает новый экземпляр класса <see cref="ProxyObject"/>.
        /// </summary>
        /// <param name="propertyName">Имя свойства, по которому проиндексирован объект.</param>
        /// <param name="sourceObject">Объект с искомым свойством.</param>
        public ProxyObject(string propertyName, object sourceObject)
        {
            if (string.IsNullOrWhiteSpace(propertyName))
            {
                throw new ArgumentNullException("propertyName");
            }

            if (sourceObject == null)
            {
                throw new ArgumentNullException("sourceObject");
            }

            this.propertyName = propertyName;
            this.sourceObject = sourceObject;
        }

        /// <summary>
        /// Имя свойства, по которому проиндексирован объект.
        /// </summary>
        public string PropertyName
        {
            get
            {
                return this.propertyName;
            }
        }

        /// <summary>
        /// Значение индексированного свойства объекта.
        /// </summary>
        public object PropertyValue
        {
            get
            {
                // The value is read by reflection on every access from the source object's runtime
                // type, so propertyName must name a public instance property there; otherwise
                // GetProperty yields null and this line throws.
                return this.sourceObject.GetType().GetProperty(this.propertyName).GetValue(this.sourceObject);
            }
        }

        /// <summary>
        /// Возвращает исходный объект.
        /// </summary>
        public object SourceObject
        {
            get
            {
                return this.sourceObject;
            }
        }

        /// <summary>
        /// Определяет равенство объектов.
        /// </summary>
        /// <param name="obj">Объект для сравнения.</param>
        /// <returns>Результат проверки: истина/ложь.</returns>
        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            // A proxy also equals a bare index value: a proxy over an object whose indexed
            // property is 5 equals the boxed integer 5.
            ProxyObject compareResult = obj as ProxyObject;

            // Two proxies are equal only when index values, property names, runtime types and the
            // source objects' own Equals all agree.
            if (compareResult != null)
            {
                // Первым условием проверяем равенство значений индексированных свойств.
                // Затем проверяем на то, что объекты являются объектами одного типа и симметрично проверяем их на сравнение.  
                bool isEqual = object.Equals(this.PropertyValue, compareResult.PropertyValue) &&
                                this.propertyName == compareResult.PropertyName &&
                                 this.SourceObject.GetType() == compareResult.SourceObject.GetType() &&
                                  this.SourceObject.Equals(compareResult.SourceObject);

                return isEqual;
            }
            else
            {
                // Если объект не является прокси-объектом, значит это искомое значение индекса.
                // Таким образом, сравниваем его с индексированным свойством и возвращаем результат сравнения. 
                bool isEqual = object.Equals(this.PropertyValue, obj);

                return isEqual;
            }
        }

        /// <summary>
        /// Вычисляет hash code.
        /// </summary>
        /// <returns>Вычисленный hash code.</returns>
        public override int GetHashCode()
        {
            // Возвращаем hash code индексированного свойства.
            if (this.PropertyValue != null)
            {
                // Hashing by the index value matches the hash of the bare value, so a hash lookup
                // by the value alone reaches the proxy.
                return this.PropertyValue.GetHashCode();
            }

            // A null index value hashes to 0, and such a proxy equals a null argument.
            return 0;
        }
    }
}
