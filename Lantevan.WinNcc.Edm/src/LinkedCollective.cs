namespace Lantevan.WinNcc.Edm
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Связанная коллекция
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class LinkedCollective
    {
        /// <summary>
        /// 1-й связываемый объект сети связи
        /// </summary>
        public int FirstLinkableNetworkObjectID { get; set; }

        /// <summary>
        /// 2-й связываемый объект сети связи
        /// </summary>
        public int SecondLinkableNetworkObjectID { get; set; }

        /// <summary>
        /// 1-й связанный объект сетевой коллекции
        /// </summary>
        public int FirstNetworkNodeID { get; set; }

        /// <summary>
        /// 2-й связанный объект сетевой коллекции
        /// </summary>
        public int SecondNetworkNodeID { get; set; }
    }
}
