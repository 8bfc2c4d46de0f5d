namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Стандартные обьекты с регулярными выражениями
    /// </summary>
    public static class RegExPatterns
    {
        /// <summary>
        /// Проверка корректости IP-адреса
        /// </summary>
        public const string IPAddress = @"^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$";
    }
}
