namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Константы типов сетей
    /// </summary>
    public static class NetTypeConstants
    {
        /// <summary>
        /// Тип сети DosNcc
        /// </summary>
        public const string DosNcc = "CUSTOM 3.X";

        /// <summary>
        /// Тип сети NewOffice
        /// </summary>
        public const string NewOffice = "OFFICE 3.X";

        /// <summary>
        /// Тип сети OldOffice
        /// </summary>
        public const string OldOffice = "OFFICE 2.X";

        /// <summary>
        /// Тип сети WinNcc
        /// </summary>
        public const string WinNcc = "CUSTOM 4.X";
    }
}
