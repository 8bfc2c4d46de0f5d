namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Уровень доступа к действию на приложенной задаче
    /// </summary>
    public static class AppliedTaskPermissionLevel
    {
        /// <summary>
        /// Запрещено
        /// </summary>
        public const char One = '0';
        /// <summary>
        /// Сменить разрешение
        /// </summary>
        public const char Two = '1';
        /// <summary>
        /// Разрешить выполнам
        /// </summary>
        public const char Three = '2';
        /// <summary>
        /// Выполняется
        /// </summary>
        public const char Four = '3';
    }
}
