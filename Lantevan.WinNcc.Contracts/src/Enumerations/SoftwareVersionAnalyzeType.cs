namespace Lantevan.WinNcc.Contracts.Enumerations
{
    /// <summary>
    /// Вид анализа версии ПО.
    /// </summary>
    public enum SoftwareVersionAnalyzeType
    {
        /// <summary>
        /// Без анализа.
        /// </summary>
        None,

        /// <summary>
        /// Анализ адреса поставки Windows.
        /// </summary>
        Windows
    }
}
