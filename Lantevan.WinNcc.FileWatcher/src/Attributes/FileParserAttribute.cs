namespace Lantevan.WinNcc.FileWatcher.Attributes
{
    using System;

    /// <summary>
    /// Аннотация, связывающая класс со структурой типа 
    /// файла (например *.pio)
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class FileParserAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets файловая маска
        /// </summary>
        public string FileMask { get; set; }

        /// <summary>
        /// Gets or sets тег (имя) в шаблоне уничтожаемых документов для получения целевого каталога
        /// </summary>
        public string Tag { get; set; }
    }
}
