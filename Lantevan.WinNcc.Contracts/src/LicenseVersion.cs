namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Версия файла лицензии
    /// </summary>
    public enum LicenseVersion
    {
        /// <summary>
        /// .reg
        /// </summary>
        Reg = 0,

        /// <summary>
        /// .drametec
        /// </summary>
        Drametec1 = 1
    }
}
