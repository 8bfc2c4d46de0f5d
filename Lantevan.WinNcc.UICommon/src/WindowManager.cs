using System;

namespace Lantevan.WinNcc.UICommon
{
    /// <summary>
    /// Менеджер представлений. Обеспечивает переключение между ними.
    /// </summary>
    public class WindowManager
    {
        /// <summary>
        /// A new id is made once per process, so it differs between runs and must not be persisted.
        /// </summary>
        private static readonly Guid mainWindowId = Guid.NewGuid();

        /// <summary>
        /// Получает идентификатор главного окна
        /// </summary>
        public static Guid MainWindowId => mainWindowId;
    }
}
