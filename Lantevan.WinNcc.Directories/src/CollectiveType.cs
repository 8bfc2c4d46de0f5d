namespace Lantevan.WinNcc.Directories
{
    /// <summary>
    /// Виды структурообразующих IPLIR-записей
    /// </summary>
    public enum CollectiveType
    {
        /// <summary>
        /// Структурообразующая открытая запись первичного уровня
        /// </summary>
        PrimaryOpened,

        /// <summary>
        /// Структурообразующая закрытая запись первичного уровня
        /// </summary>
        PrimaryClosed,

        /// <summary>
        /// Структурообразующая открытая запись вторичного уровня
        /// </summary>
        SecondaryOpened,

        /// <summary>
        /// Структурообразующая закрытая запись вторичного уровня
        /// </summary>
        SecondaryClosed
    }
}
