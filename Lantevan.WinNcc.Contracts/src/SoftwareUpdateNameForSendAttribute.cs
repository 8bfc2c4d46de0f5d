namespace Lantevan.WinNcc.Contracts
{
    using System;

    /// <summary>
    /// Атрибут содержит в себе название в местном хранилище.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class SoftwareUpdateNameForSendAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SoftwareUpdateNameForSendAttribute" /> class.
        /// Инициализирует новый экземпляр <see cref="SoftwareUpdateNameForSendAttribute"/>
        /// положив значение <paramref name="fileName"/> в свойство <see cref="FileName"/>.
        /// </summary>
        /// <param name="fileName">Имя файла.</param>
        public SoftwareUpdateNameForSendAttribute(string fileName)
        {
            // Stored as given; null is not rejected.
            this.FileName = fileName;
        }

        /// <summary>
        /// Gets имя файла.
        /// </summary>
        public string FileName { get; private set; }
    }
}
