using Lantevan.WinNcc.Contracts.Journal;

namespace Lantevan.WinNcc.Edm.Extensions
{
    /// <summary>
    /// Методы расширения, предназначенные для записи сообщений в журнал аудита
    /// </summary>
    public static class AuditJournalExtensions
    {
        #region NetworkNode

        /// <summary>
        /// Возвращает идентификатор узла, предназначенный для записи в журнал аудита
        /// </summary>
        public static string GetIdentifierForAuditLog(this NetworkNode networkNode)
        {
            // Nodes, users and groups are identified in the audit log by network number plus inner
            // identifier. Networks use only their number.
            return JournalHelper.GetIdentifier(networkNode.NetworkNumber, networkNode.InnerNetworkIdentifier);
        }

        /// <summary>
        /// Возвращает идентификатор пользователя, предназначенный для записи в журнал аудита
        /// </summary>
        public static string GetIdentifierForAuditLog(this User user)
        {
            return JournalHelper.GetIdentifier(user.NetworkNumber, user.InnerNetworkIdentifier);
        }

        #endregion

        #region Network

        /// <summary>
        /// Возвращает идентификатор сети, предназначенный для записи в журнал аудита
        /// </summary>
        /// <param name="network">Сеть</param>
        /// <returns>Идентификатор сети</returns>
        public static string GetIdentifierForAuditLog(this Network network)
        {
            // Networks have a separate identifier form built from the network number alone.
            return JournalHelper.GetNetworkIdentifier(network.Number);
        }

        #endregion

        #region NetworkGroup

        /// <summary>
        /// Возвращает идентификатор группового узла, предназначенный для записи в журнал аудита
        /// </summary>
        /// <param name="networkGroup">Групповй узел</param>
        /// <returns>Идентификатор группового узла</returns>
        public static string GetIdentifierForAuditLog(this NetworkGroup networkGroup)
        {
            return JournalHelper.GetIdentifier(networkGroup.NetworkNumber, networkGroup.InnerNetworkIdentifier);
        }

        #endregion
    }
}
