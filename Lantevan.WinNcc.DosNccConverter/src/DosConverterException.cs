using System;

namespace Lantevan.WinNcc.DosNccConverter
{
    /// <summary>
    /// Ошибка конвертирования структур данных СВНР АСН в структуры данных ОП
    /// </summary>
    public class DosConverterException : Exception
    {
        /// <summary>
        /// Создать ошибку
        /// </summary>
        public DosConverterException()
        {
        }

        /// <summary>
        /// Создать ошибку
        /// </summary>
        /// <param name="message">Сообщение об ошибке</param>
        public DosConverterException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Создать ошибку
        /// </summary>
        /// <param name="message">Сообщение об ошибке</param>
        /// <param name="inner">Ошибка, которая вызвала неконвертируемость</param>
        public DosConverterException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
