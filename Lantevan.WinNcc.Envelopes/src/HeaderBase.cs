using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Lantevan.WinNcc.Envelopes
{
    /// <summary>
    /// Обёртка вокруг заголовков конвертов. 
    /// </summary>
    public abstract class HeaderBase
    {
        /// <summary>
        /// Кодировка символов
        /// </summary>
        private static readonly Encoding textEncoding = Encoding.GetEncoding(866);

        /// <summary>
        /// Коллекция, содержащая поля заголовка. 
        /// </summary>
        private readonly EnvelopeList fields = new EnvelopeList();

        /// <summary>
        /// Объект Encoding, который определяет какой кодировкой выполняется кодирование или декодирование символов.
        /// </summary>
        public static Encoding TextEncoding
        {
            get
            {
                return textEncoding;
            }
        }

        /// <summary>
        /// Размер заголовка конверта. 
        /// </summary>
        public virtual int Size
        {
            get
            {
                return Fields.Sum(headerField => headerField.Value.Length);
            }
        }

        /// <summary>
        /// Коллекция, содержащая поля заголовка. 
        /// </summary>
        protected EnvelopeList Fields
        {
            get
            {
                return fields;
            }
        }

        /// <summary>
        /// Возможность обращения к полю в заголовке конверта по его имени. 
        /// </summary>
        /// <param name="name">Имя передаваемого поля</param>
        /// <returns>Возвращает передаваемое поле по его имени</returns>
        public byte[] this[string name]
        {
            get
            {
                if (string.IsNullOrEmpty(name))
                {
                    throw new ArgumentException(Properties.Resources.TransmittedFieldNameCanNotBeBlank);
                }

                var headerField = fields.Contains(name) ? fields[name] : null;

                if (headerField == null)
                {
                    throw new ArgumentException(string.Format(Properties.Resources.FieldWithNameDoesNotExist, name));
                }

                return headerField.IsStringField ? TextEncoding.GetBytes(TextEncoding.GetString(headerField.Value).TrimEnd('\0')) : headerField.Value;
            }

            set
            {
                if (string.IsNullOrEmpty(name))
                {
                    throw new ArgumentException(Properties.Resources.TransmittedFieldNameCanNotBeBlank);
                }

                var headerField = fields.Contains(name) ? fields[name] : new HeaderField { Name = name };

                headerField.Value = value;
            }
        }

        /// <summary>
        /// Определяет равен ли заголовок другому заголовку
        /// </summary>
        /// <param name="obj"> Объект, для которого производится проверка </param>
        /// <returns>true, если объекты равны, false - в противном случае</returns>
        public override bool Equals(object obj)
        {
            return IsEqualsTo(obj);
        }

        /// <summary>
        /// Загружает заголовок из потока. 
        /// </summary>
        /// <param name="stream">Поток, из которого выполняется загрузка заголовка</param>
        public virtual void LoadFromStream(Stream stream)
        {
            foreach (var headerField in Fields)
            {
                int offset = 0, read;
                while (offset < headerField.Value.Length && (read = stream.Read(headerField.Value, offset, headerField.Value.Length - offset)) > 0)
                {
                    offset += read;
                }
            }
        }

        /// <summary>
        /// Записывает заголовок конверта в переданный поток
        /// </summary>
        /// <param name="stream">Поток, в который записывается заголовок конверта</param>
        public virtual void WriteToStream(Stream stream)
        {
            foreach (var headerField in Fields)
            {
                stream.Write(headerField.Value, 0, headerField.Value.Length);
            }
        }

        /// <summary>
        /// Определяет равен ли текущий заголовок другому заголовку
        /// </summary>
        /// <param name="obj"> Объект, для которого производится проверка </param>
        /// <returns>true, если объекты равны, false - в противном случае</returns>
        protected virtual bool IsEqualsTo(object obj)
        {
            var targetObject = obj as HeaderBase;

            if (targetObject == null)
            {
                return false;
            }

            return Fields.All(headerField => headerField.Equals(targetObject.Fields.Where(field => field.Name == headerField.Name)
                .FirstOrDefault()));
        }

        /// <summary>
        /// Задает свойство для строкового поля 
        /// </summary>
        /// <param name="propertyName"> Имя задаваемого свойства </param>
        /// <param name="value"> Значение задаваемого свойства </param>
        protected void SetProperty(string propertyName, string value)
        {
            var headerFieldValue = TextEncoding.GetBytes(value);
            var currentHeaderField = Fields.Where(field => field.Name == propertyName).FirstOrDefault();

            if (!currentHeaderField.IsFixedSize)
            {
                this[propertyName] = headerFieldValue;
                return;
            }

            var newHeaderValue = new byte[currentHeaderField.Value.Length];

            Array.Copy(headerFieldValue, newHeaderValue, headerFieldValue.Length > newHeaderValue.Length ? newHeaderValue.Length : headerFieldValue.Length);

            this[propertyName] = newHeaderValue;
        }

        /// <summary>
        /// Задает свойство для числового поля
        /// </summary>
        /// <param name="propertyName"> Имя задаваемого свойства </param>
        /// <param name="value"> Значение задаваемого свойства </param>
        protected void SetProperty(string propertyName, short value)
        {
            this[propertyName] = BitConverter.GetBytes(value);
        }

        /// <summary>
        /// Задает свойство для байтового поля
        /// </summary>
        /// <param name="propertyName"> Имя задаваемого свойства </param>
        /// <param name="value"> Значение задаваемого свойства </param>
        protected void SetProperty(string propertyName, byte value)
        {
            this[propertyName] = new[] { value };
        }

        /// <summary>
        /// Задает свойство для четырехбайтового поля
        /// </summary>
        /// <param name="propertyName"> Имя задаваемого свойства </param>
        /// <param name="value"> Значение задаваемого свойства </param>
        protected void SetProperty(string propertyName, int value)
        {
            this[propertyName] = BitConverter.GetBytes(value);
        }

        /// <summary>
        /// Задает свойство для восьмибайтового поля
        /// </summary>
        /// <param name="propertyName"> Имя задаваемого свойства </param>
        /// <param name="value"> Значение задаваемого свойства </param>
        protected void SetProperty(string propertyName, long value)
        {
            this[propertyName] = BitConverter.GetBytes(value);
        }
    }
}
