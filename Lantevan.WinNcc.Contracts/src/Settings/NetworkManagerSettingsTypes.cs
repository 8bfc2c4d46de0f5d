using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Settings
{
    /// <summary>
    /// Имена параметров запросов на соединение с узлом.
    /// </summary>
    [DataContract(Namespace = XmlNamespaces.WinNcc)]
    public enum GroupActionParameterName
    {
        [EnumMember]
        Port,

        [EnumMember]
        Timeout,

        [EnumMember]
        RetryConnectIntervalForWinCe,

        [EnumMember]
        RetryConnectTimeoutForWinCe
    }

    /// <summary>
    /// Параметры SNMP для соединения с модулем узла.
    /// </summary>
    [DataContract(Namespace = XmlNamespaces.WinNcc)]
    public class ModuleSnmpParameters
    {
        [DataMember]
        public string SnmpCommunityPass { get; set; }

        [DataMember]
        public int SnmpPort { get; set; }

        [DataMember]
        public string SnmpReadCommunityString { get; set; }

        [DataMember]
        public int SnmpRetries { get; set; }

        /// <summary>
        /// Таймаут в миллисекундах.
        /// </summary>
        [DataMember]
        public int SnmpTimeout { get; set; }
    }

    /// <summary>
    /// Приоритеты ошибок.
    /// </summary>
    [DataContract(Namespace = XmlNamespaces.WinNcc)]
    public class ErrorPriorities
    {
    }

    /// <summary>
    /// Запрещенное расширение файла.
    /// </summary>
    [DataContract(Namespace = XmlNamespaces.WinNcc)]
    public class ForbiddenExtensionMetadata
    {
    }

    /// <summary>
    /// Каталог открытых ключей чужих сетей.
    /// </summary>
    [DataContract(Namespace = XmlNamespaces.WinNcc)]
    public class ForeignPublicKeyDir
    {
    }

    /// <summary>
    /// Политика аудита сети.
    /// </summary>
    [DataContract(Namespace = XmlNamespaces.WinNcc)]
    public class AuditPolicy
    {
    }
}
