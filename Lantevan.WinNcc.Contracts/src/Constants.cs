namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Общие константы контрактов.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Пространство имен WinNcc.
        /// </summary>
        public const string WinNccNamespace = Terms.WinNccNamespace;

        /// <summary>
        /// Пространство имен контрактов сервисов.
        /// </summary>
        public const string ServiceNamespace = Terms.WinNccNamespace;

        /// <summary>
        /// Порт SNMP по умолчанию.
        /// </summary>
        public const int DefaultSnmpPort = 161;
    }

    /// <summary>
    /// Пространства имен XML.
    /// </summary>
    public static class XmlNamespaces
    {
        public const string WinNcc = Terms.WinNccNamespace;
    }

    /// <summary>
    /// Пространства имен модели сервисов.
    /// </summary>
    public static class Namespaces
    {
        public const string WinNccServiceModel = Terms.WinNccNamespace;
    }

    /// <summary>
    /// Пространство имен контрактов данных.
    /// </summary>
    public static class DataContractNamespace
    {
        public const string DefaultNamespace = Terms.WinNccNamespace;
    }
}
