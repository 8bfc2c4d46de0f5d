namespace Lantevan.WinNcc.Edm.NetworkStatistic
{
    /// <summary>
    /// Сведения о группе узлов для отчета о структуре сети.
    /// </summary>
    public class NetworkGroupInfo
    {
        /// <summary>
        /// Название группы узлов.
        /// </summary>
        public string Name { get; set; }
    }
}
