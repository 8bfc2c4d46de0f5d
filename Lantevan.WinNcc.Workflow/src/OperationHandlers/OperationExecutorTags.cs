namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    /// <summary>
    /// Содержит имена обработчиков команд.
    /// </summary>
    public static class OperationExecutorTags
    {
        /// <summary>
        /// Обычная команда (используется по умолчанию).
        /// </summary>
        public const string Legacy = "Legacy";

        /// <summary>
        /// Обработчик команды-контейнера с серверами полсе разрешения имен для абонентов.
        /// </summary>
        public const string DnsServers = "DnsServers";

        /// <summary>
        /// Обработчик команды-контейнера с группами серверов WINS для абонентов.
        /// </summary>
        public const string WinsServers = "WinsServers";
    }
}
