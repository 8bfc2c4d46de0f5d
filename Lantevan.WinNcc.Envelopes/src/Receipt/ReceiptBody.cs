using System;
using System.IO;

namespace Lantevan.WinNcc.Envelopes.Receipt
{
    /// <summary>
    /// Представляет класс тела квитанции конверта
    /// </summary>
    public class ReceiptBody : HeaderBase
    {
        #region Константы

        /// <summary>
        /// Имя поля, содержащего длину имени конверта
        /// </summary>
        public const string EnvelopeNameLength = @"ДИК";

        /// <summary>
        /// Имя поля, содержащего имя конверта
        /// </summary>
        public const string EnvelopeName = @"ИК";

        #endregion

        #region Конструкторы

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="envelopeName">Полное имя отправленного конверта</param>
        public ReceiptBody(string envelopeName) : this()
        {
            var content = TextEncoding.GetBytes(envelopeName);
            this[EnvelopeNameLength] = new[] { (Byte)content.Length };
            this[EnvelopeName] = content;
        }

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="stream">Поток с конвертом</param>
        public ReceiptBody(Stream stream) : this()
        {
            LoadFromStream(stream);
        }

        /// <summary>
        /// Конструктор класса
        /// </summary>
        public ReceiptBody()
        {
            Fields.Add(new HeaderField { Name = EnvelopeNameLength, Value = new Byte[1] });
            Fields.Add(new HeaderField { Name = EnvelopeName, Value = new Byte[10], IsStringField = true });
        }

        #endregion

        #region Публичные методы

        /// <summary>
        /// Загружает объект из потока
        /// </summary>
        /// <param name="stream">Поток, из которого происходит чтение</param>
        public override void LoadFromStream(Stream stream)
        {
            var length = (Byte)stream.ReadByte();
            var content = new Byte[length];
            int offset = 0, read;
            while (offset < content.Length && (read = stream.Read(content, offset, content.Length - offset)) > 0)
            {
                offset += read;
            }

            this[EnvelopeNameLength] = new[] { length };
            this[EnvelopeName] = content;
        }

        #endregion
    }
}
