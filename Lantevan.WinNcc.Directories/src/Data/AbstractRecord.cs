using System.Text;

namespace Lantevan.WinNcc.Directories.Data
{
    /// <summary>
    /// Базовый класс для записей справочников абонентских пунктов
    /// </summary>
    public abstract class AbstractRecord
    {
        /// <summary>
        /// Получить строчное представление записи
        /// </summary>
        public abstract string GetStringValue();

        /// <summary>
        /// Получить набор байт из строкового представления
        /// </summary>
        /// <param name="encoding">Кодировка, в которой нужно получить набор байт</param>
        public virtual byte[] GetBytes(Encoding encoding)
        {
            // Encodes exactly the text from GetStringValue. Subclasses can override this to
            // produce a different byte form.
            return encoding.GetBytes(GetStringValue());
        }
    }
}
