namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Pair of node identifiers to be linked; the order of first and second is kept as given.
    /// </summary>
    public class NetworkNodeIDsForLinking
    {
        /// <summary>
        ///     Идентификатор первого узла
        /// </summary>
        public int FirstNetworkNodeId { get; set; }

        /// <summary>
        ///     Идентификатор второго узла
        /// </summary>
        public int SecondNetworkNodeId { get; set; }
    }
}
