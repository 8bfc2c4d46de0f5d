using System;
using System.IO;

namespace Lantevan.WinNcc.Envelopes
{
    /// <summary>
    /// Класс завершающего заголовка конверта, предназначен для начала проверки контрольной суммы 
    /// </summary>
    public class EmptyHeader : HeaderBase
    {
        /// <summary>
        /// Содержимое заголовка. 
        /// </summary>
        public static readonly string EmptyHeaderContent = Properties.Resources.ContentsOfHeader;

        /// <summary>
        /// Конструктор класса "EmptyHeader" для создания пустых заголовоков 
        /// </summary>
        /// <param name="headerSize">Размер заполняемого заголовка</param>
        public EmptyHeader(int headerSize)
        {
            // Zero is rejected as well as negatives, so the single field always holds at least one
            // byte.
            if (headerSize <= 0)
            {
                throw new ArgumentOutOfRangeException("headerSize", Properties.Resources.SizeOfFieldCanNotBeLessThanZeroOrRaveno);
            }

            // The header has exactly one field, named by EmptyHeaderContent, whose value is
            // headerSize zero bytes.
            Fields.Add(new HeaderField
            {
                Name = EmptyHeaderContent,
                Value = new byte[headerSize]
            });
        }

        /// <summary>
        /// Конструктор класса "EmptyHeader" для создания пустых заголовоков 
        /// </summary>
        /// <param name="stream"> Поток, из которого заполняется пустой заголовок </param>
        ///  <param name="headerSize">Размер заполняемого заголовка</param>
        public EmptyHeader(Stream stream, int headerSize)
            : this(headerSize)
        {
            // this(headerSize) runs first, so the field already exists with its final length when
            // LoadFromStream is called.
            LoadFromStream(stream);
        }
    }
}
