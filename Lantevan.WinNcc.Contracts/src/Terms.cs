namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Общие термины.
    /// </summary>
    public static class Terms
    {
        /// <summary>
        /// Пространство имен WinNcc.
        /// </summary>
        public const string WinNccNamespace = "http://winncc.lantevan.ru";
    }
}
