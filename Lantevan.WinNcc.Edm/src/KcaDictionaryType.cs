namespace Lantevan.WinNcc.Edm
{
    using Lantevan.WinNcc.Contracts.Attributes;

    /// <summary>
    /// Типы правил служебного хранилища KCA
    /// </summary>
    public enum KcaDictionaryType
    {
        /// <summary>
        /// Сертификаты собственной сети
        /// </summary>
        OwnNetworkCertificates = 1,

        /// <summary>
        /// Сертификаты доверенных мне сетей
        /// </summary>
        TrustedNetworksCertificates = 2
    }
}
