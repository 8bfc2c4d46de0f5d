using System.Windows;

namespace Lantevan.WinNcc.UICommon.Settings
{
    /// <summary>
    /// Положение и размер окна, сохраняемые в файле настроек.
    /// </summary>
    public class WindowSettings
    {
        /// <summary>
        /// Левая граница окна.
        /// </summary>
        public double Left { get; set; }

        /// <summary>
        /// Верхняя граница окна.
        /// </summary>
        public double Top { get; set; }

        /// <summary>
        /// Ширина окна.
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// Высота окна.
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        /// Состояние окна.
        /// </summary>
        public WindowState State { get; set; }

        /// <summary>
        /// Ширина списка разделов окна.
        /// </summary>
        public double OptionsListWidth { get; set; }
    }
}
