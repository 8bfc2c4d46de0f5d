namespace Lantevan.WinNcc.Core.DictionaryAutoUpdate
{
    /// <summary>
    /// Режим автоматического обновления справочников.
    /// </summary>
    public enum AutoUpdateMode
    {
        /// <summary>
        /// Выключен.
        /// </summary>
        Off = 0,

        /// <summary>
        /// Только на координаторных узлах;
        /// </summary>
        Coordinators = 1,

        /// <summary>
        /// На всех узлах.
        /// </summary>
        All = 2,
    }
}
