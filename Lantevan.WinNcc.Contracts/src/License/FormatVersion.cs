namespace Lantevan.WinNcc.Contracts.License
{
    /// <summary>
    /// Формат лицензии.
    /// </summary>
    public enum FormatVersion
    {
        /// <summary>
        /// Reg.
        /// </summary>
        Reg,
        /// <summary>
        /// Drametec1.
        /// </summary>
        Drametec1,
        /// <summary>
        /// Drametec2.
        /// </summary>
        Drametec2,
        /// <summary>
        /// Бессрочная лицензия.
        /// </summary>
        DrameTecUnlimited,
        /// <summary>
        /// Текущий формат версии 3.
        /// </summary>
        Version3,
    }
}
