namespace Lantevan.WinNcc.Directories
{
    /// <summary>
    /// Типы ключевой информации.
    /// </summary>
    public enum KeyInformationType
    {
        /// <summary>
        /// Словарь.
        /// </summary>
        Dictionary = 0,

        /// <summary>
        /// Дистрибутив.
        /// </summary>
        Distributive = 1,

        /// <summary>
        /// Ключеый диск.
        /// </summary>
        KeyDisk = 2,

        /// <summary>
        /// Ключевой набор.
        /// </summary>
        KeySet = 3,

        /// <summary>
        /// Обновление криптоокружения.
        /// </summary>
        CADataUpdate = 4
    }
}
