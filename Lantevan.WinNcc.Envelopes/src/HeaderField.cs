using System;

namespace Lantevan.WinNcc.Envelopes
{
    /// <summary>
    /// Обертка вокруг поля заголовка конверта
    /// </summary>
    public class HeaderField
    {
        #region private fields

        /// <summary>
        /// Переменная, показывающая возможно ли изменить размер поля заголовка
        /// </summary>
        private bool isFixedSize = true;

        #endregion

        #region public properties

        /// <summary>
        /// Переменная, показывающая возможно ли изменить размер поля заголовка
        /// </summary>
        public bool IsFixedSize
        {
            get
            {
                // This defaults to true until it is set otherwise.
                return isFixedSize;
            }

            set
            {
                isFixedSize = value;
            }
        }

        /// <summary>
        /// Переменная, показывающая является ли поле строкой или массивом байт
        /// </summary>
        public bool IsStringField
        {
            get;
            set;
        }

        /// <summary>
        /// Переменная, показывающая имя поля
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Переменная, показывающая значение поля
        /// </summary>
        public byte[] Value
        {
            get;
            set;
        }

        #endregion

        #region public methods
        /// <summary>
        /// Метод сравнения другого объекта с данным HeaderField
        /// </summary>
        /// <param name="obj">Исходный объект для сравнения</param>
        /// <returns>Результат выполнения метода</returns>
        public override bool Equals(object obj)
        {
            var headerField = obj as HeaderField;
            if(headerField == null)
            {
                return false;
            }

            // A null Value on either side makes BitConverter.ToString throw ArgumentNullException.
            // Comparing the hex strings, such as "01-02", is equivalent to comparing the arrays
            // byte by byte, including their lengths.
            var value1 = BitConverter.ToString(Value);
            var value2 = BitConverter.ToString(headerField.Value);

            // Names match ignoring case under the invariant culture, while values must match
            // exactly.
            return string.Equals(Name, headerField.Name, StringComparison.InvariantCultureIgnoreCase) && string.Equals(value1, value2);
        }


        /// <summary>
        /// Виртуальный метод вывода объекта в строку
        /// </summary>
        /// <returns>Возвращает представление объекта в строку</returns>
        public override string  ToString()
        {
            // If either part is missing, this falls back to the type name instead of formatting a
            // partial field.
            if (Name == null || Value == null)
            {
                return base.ToString();
            }
            // For example, a field "ЧФ" holding 2 bytes prints "Name = ЧФ; Size = 2".
            return string.Format("Name = {0}; Size = {1}", Name, Value.Length);
        }
        #endregion
    }
}
