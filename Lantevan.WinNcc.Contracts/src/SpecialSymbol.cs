using System;

namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Класс, описывающий специальный символ.
    /// </summary>
    public class SpecialSymbol
    {
        /// <summary>
        /// Создает новый экземпляр класса с заданными параметрами
        /// </summary>
        /// <param name="name">Имя специального символа после %</param>
        /// <param name="description">Описание символа, которое будет 
        /// отображаться в интерфейсе пользователя</param>
        /// <param name="value">Значение, на которое заменяется специальный символ</param>
        public SpecialSymbol(string name, string description, char value)
        {
            // Only the name is checked. A null or empty description is stored as is, and the value
            // may be any char, including '\0'.
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");

            Name = name;
            Description = description;
            Value = value;
        }

        /// <summary>
        /// Описание символа, отображаемое пользователю
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Имя специального символа (после %)
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Значение, на которое заменяется символ
        /// </summary>
        public char Value { get; private set; }
    }
}
