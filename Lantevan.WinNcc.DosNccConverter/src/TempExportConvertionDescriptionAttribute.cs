namespace Lantevan.WinNcc.DosNccConverter
{
    #region Using directives

    using System;

    using Lantevan.WinNcc.DosNccConverter.Properties;

    #endregion

    /// <summary>
    /// Аттрибут, используемый для задания описания шага конвертации
    /// </summary>
    public class TempExportConvertionDescriptionAttribute : Attribute
    {
        /// <summary>
        /// Инициализирует новый экземпляр <see cref="TempExportConvertionDescriptionAttribute"/> класса.
        /// </summary>
        /// <param name="detail">
        /// Краткое описание шага конвертации
        /// </param>
        /// <param name="information">
        /// Подробная информация о шаге конвертации
        /// </param>
        public TempExportConvertionDescriptionAttribute(string detail, string information)
        {
            // The constructor arguments are resource keys, not text. An unknown key gives null for
            // Detail and Information.
            this.Detail = Resources.ResourceManager.GetString(detail);
            this.Information = Resources.ResourceManager.GetString(information);
        }

        /// <summary>
        /// Краткое описание шага конвертации
        /// </summary>
        public string Detail { get; private set; }

        /// <summary>
        /// Подробная информация о шаге конвертации
        /// </summary>
        public string Information { get; private set; }
    }
}
