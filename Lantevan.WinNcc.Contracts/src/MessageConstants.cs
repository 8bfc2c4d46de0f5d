namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// These names are shared by both sides of the WCF session exchange. Changing one breaks
    /// matching with peers that still use the old value.
    /// </summary>
    public class MessageConstants
    {
        /// <summary>
        /// Пространство имен протокола службы wcf клиента.
        /// </summary>
        public const string Namespace = "lantevan";

        /// <summary>
        /// Идентификатор сессии на сервере.
        /// </summary>
        public const string ServerSessionIdentifier = "ServerSessionId";

        /// <summary>
        /// Идентификатор сессии.
        /// </summary>
        public const string SessionIdentifier = "SessionId";
    }
}
