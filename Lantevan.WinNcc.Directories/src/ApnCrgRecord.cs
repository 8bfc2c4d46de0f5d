using System.Security.Cryptography;

using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Directories
{
    /// <summary>
    /// Запись в таблице СПВ АУППА
    /// </summary>
    public class ApnCrgRecord : Data.AbstractRecord
    {
        /// <summary>
        /// Конструктор класса <see cref="ApnCrgRecord"/>
        /// </summary>
        /// <param name="name">Имя группы</param>
        /// <param name="imito">Имитовставка</param>
        public ApnCrgRecord(string name, int imito)
        {
            Name = name;
            Imito = imito;
        }

        /// <summary>
        /// Имитовставка
        /// </summary>
        public int Imito { get; set; }

        /// <summary>
        /// Имя группы
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Получить строку-запись для записи в тестовый тайл
        /// </summary>
        public override string GetStringValue()
        {
            // Imito is written as eight uppercase hex digits. For example, 255 gives
            // "NAME=000000FF", and a negative value gives its two's-complement form, such as
            // "FFFFFFFF" for -1.
            return string.Format("{0}={1:X8}", this.Name, this.Imito);
        }
    }
}
