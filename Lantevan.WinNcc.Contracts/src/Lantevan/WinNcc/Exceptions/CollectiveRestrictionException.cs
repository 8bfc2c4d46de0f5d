using System;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Exceptions;
using System.Collections.Generic;

namespace Lantevan.WinNcc.Exceptions
{
    /// <summary>
    /// Исключение, возникающее при неисполнении коллективного ограничения.
    /// </summary>
    [Serializable]
    public class CollectiveRestrictionException : BusinessRuleException
    {
        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public CollectiveRestrictionException()
        {
            // Every constructor, including the deserialization one, sets BlockingNodes to a non-null
            // list, so callers can add to it without a null check.
            BlockingNodes = new List<string>();
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса.
        /// </summary>
        /// <param name="message">Сообщение.</param>
        public CollectiveRestrictionException(string message)
            : base(message)
        {
            BlockingNodes = new List<string>();
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса.
        /// </summary>
        /// <param name="format">Форматная строка сообщения об ошибке.</param>
        /// <param name="args">Аргументы.</param>
        public CollectiveRestrictionException(string format, params object[] args)
            : this(string.Format(format, args))
        {
            // The format overload chains to the message constructor, which already creates the
            // list; this line replaces it with a second empty one. A format string with
            // placeholders beyond args throws FormatException before the exception exists.
            BlockingNodes = new List<string>();
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса.
        /// </summary>
        /// <param name="message">Сообщение.</param>
        /// <param name="innerException">Внутреннее исключение.</param>
        public CollectiveRestrictionException(string message, Exception innerException)
            : base(message, innerException)
        {
            BlockingNodes = new List<string>();
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса из сериализованных данных об исключении.
        /// </summary>
        /// <param name="info">Хранит данные сериализации объекта исключения.</param>
        /// <param name="context">Контекст потока данных.</param>
        protected CollectiveRestrictionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The deserialization constructor restores BlockingNodes from the serialized data.
            BlockingNodes = (List<string>)info.GetValue("BlockingNodes", typeof(List<string>)) ?? new List<string>();
        }

        /// <summary>
        /// Сохраняет данные исключения для сериализации.
        /// </summary>
        /// <param name="info">Хранит данные сериализации объекта исключения.</param>
        /// <param name="context">Контекст потока данных.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("BlockingNodes", BlockingNodes, typeof(List<string>));
        }

        /// <summary>
        /// The setter is public, so a caller can assign null after construction.
        /// </summary>
        public List<string> BlockingNodes { get; set; }
    }
}
