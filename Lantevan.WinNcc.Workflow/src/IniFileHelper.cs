using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Lantevan.WinNcc.Workflow
{
    /// <summary>
    /// Помощник по работе с файлами формата ini.
    /// </summary>
    public static class IniFileHelper
    {
        /// <summary>
        /// Размер буфера в символах для чтения ini-файла.
        /// </summary>
        private const int BufferSize = 65536;

        /// <summary>
        /// Получение значения настройки из указанного ini-файла.
        /// </summary>
        /// <param name="section">Имя секции ini-файла.</param>
        /// <param name="key">Имя ключа ini-файла.</param>
        /// <param name="defaultValue">Значение настройки по-умолчанию, если такой ключ не найден в указанной секции.</param>
        /// <param name="returnString">Буфер для чтения значения свойства,</param>
        /// <param name="size">Размер буфера для чтения значения свойства из ini-файла.</param>
        /// <param name="filename">Путь до ini-файла.</param>
        [DllImport("KERNEL32.DLL", EntryPoint = "GetPrivateProfileStringW", ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        private static extern int GetPrivateProfileString(string section, string key, string defaultValue, string returnString, int size, string filename);

        /// <summary>
        /// Проверка существования секции в ini-файле.
        /// </summary>
        /// <param name="iniFilePath">Полное имя ini-файла.</param>
        /// <param name="section">Проверяемая секция.</param>
        /// <returns>True, если секция существует, иначе False. </returns>
        public static bool CheckIfSectionExists(string iniFilePath, string section)
        {
            // Sections are read in full on each call; the comparison is case-sensitive.
            var sections = GetSections(iniFilePath);

            return sections.Contains(section);
        }

        /// <summary>
        /// Получение имен всех ключей из указанной секции указанного ini-файла.
        /// </summary>
        /// <param name="iniFile">Полное имя ini-файла.</param>
        /// <param name="section">Имя секции, из которой берутся имена ключей.</param>
        public static IEnumerable<string> GetKeys(string iniFile, string section)
        {
            // The file path and section are validated before any native call, so blanks throw
            // ArgumentException.
            if (string.IsNullOrWhiteSpace(iniFile))
            {
                throw new ArgumentException(Properties.Resources.PathToIniFileNotSpecified);
            }

            if (string.IsNullOrWhiteSpace(section))
            {
                throw new ArgumentException(Properties.Resources.IniFileSectionNameShouldExist);
            }

            // A buffer of spaces is passed as the output buffer; the API writes key names
            // separated by '\0' into it.
            var buffer = new string(' ', 32768);

            // A null key makes the API return all key names of the section; the return count is
            // ignored and the text is parsed by splitting instead.
            GetPrivateProfileString(section, null, null, buffer, buffer.Length, iniFile);

            var allSectionKeys = buffer.Split('\0').ToList();

            // Removes the unwritten space tail and empty entries between terminators; an absent
            // section or file yields an empty list.
            allSectionKeys.RemoveAll(string.IsNullOrWhiteSpace);

            return allSectionKeys;
        }

        /// <summary>
        /// Получение имен всех секций указанного ini-файла.
        /// </summary>
        /// <param name="iniFilePath">Полное имя ini-файла.</param>
        public static IEnumerable<string> GetSections(string iniFilePath)
        {
            if (string.IsNullOrWhiteSpace(iniFilePath))
            {
                throw new ArgumentException(Properties.Resources.PathToIniFileNotSpecified);
            }

            var buffer = new string(' ', BufferSize);

            // A null section makes the API list all section names in the file.
            GetPrivateProfileString(null, null, null, buffer, buffer.Length, iniFilePath);

            var allSections = buffer.Split('\0').ToList();

            allSections.RemoveAll(string.IsNullOrWhiteSpace);

            return allSections;
        }

        /// <summary>
        /// Получение значения настройки из указанного ini-файла
        /// </summary>
        /// <param name="iniFile">Путь до ini-файла.</param>
        /// <param name="section">Секция ini-файла.</param>
        /// <param name="key">Ключ ini-файла</param>
        /// <param name="defaultValue">Значение настройки по-умолчанию, если такой ключ не найден в указанной секции.</param>
        public static string GetValue(string iniFile, string section, string key, string defaultValue)
        {
            if (string.IsNullOrWhiteSpace(iniFile))
            {
                throw new ArgumentException(Properties.Resources.PathToIniFileNotSpecified);
            }

            if (string.IsNullOrWhiteSpace(section))
            {
                throw new ArgumentException(Properties.Resources.IniFileSectionNameShouldExist);
            }

            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentException(Properties.Resources.IniFileSectionKeyShouldExist);
            }

            // Values longer than the buffer are cut off by the API.
            var buffer = new string(' ', 1024);

            GetPrivateProfileString(section, key, defaultValue, buffer, buffer.Length, iniFile);

            // The value ends at the first '\0'; when the key is missing the API writes the default
            // value instead.
            return buffer.Split('\0')[0];
        }
    }
}
