namespace Lantevan.WinNcc.Core
{
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary> Настройки реестра </summary>
    public class IniFile
    {
        /// <summary>Инициализирует новый экземпляр класса Lantevan.WinNcc.Core.IniFile</summary>
        /// <param name="iniPath">Имя файла реестра</param>
        public IniFile(string iniPath)
        {
            this.Path = iniPath;
        }

        /// <summary>
        /// Without CharSet, strings are marshalled as ANSI. A path with no directory is looked up
        /// in the Windows directory.
        /// </summary>
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(
            string section, string key, string val, string filePath);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(
            string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary> Получает или задает путь к файлу</summary>
        public string Path { get; private set; }

        /// <summary>Записывает значение в файл</summary>
        /// <param name="section">Имя секции</param>
        /// <param name="key">Заголовок</param>
        /// <param name="value">Новое значение </param>
        public void WriteValue(string section, string key, string value)
        {
            // The result is ignored, so a failed write goes unnoticed. Per the Win32 API, a null
            // value deletes the key and a null key deletes the section.
            WritePrivateProfileString(section, key, value, this.Path);
        }

        /// <summary>Считывает значение из файла </summary>
        /// <param name="section">Имя секции</param>
        /// <param name="key">Заголовок</param>
        /// <returns>Значение с секции и заголовка</returns>
        public string ReadValue(string section, string key)
        {
            // The buffer holds 254 characters plus a terminator, so longer values come back cut. A
            // missing key gives an empty string.
            StringBuilder temp = new StringBuilder(255);
            GetPrivateProfileString(section, key, string.Empty, temp, 255, this.Path);

            return temp.ToString();
        }
    }
}
