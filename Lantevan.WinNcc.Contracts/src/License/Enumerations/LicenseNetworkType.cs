namespace Lantevan.WinNcc.Contracts.License.Enumerations
{
    /// <summary>
    /// Тип лицензируемой сети.
    /// </summary>
    public enum LicenseNetworkType
    {
        /// <summary>
        /// Пользовательская сеть.
        /// </summary>
        Custom = 0,

        /// <summary>
        /// Сеть ЗСРК.
        /// </summary>
        VPN_West = 1
    }
}
