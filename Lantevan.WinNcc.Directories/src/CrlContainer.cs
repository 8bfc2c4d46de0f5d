using System;

namespace Lantevan.WinNcc.Directories
{
    /// <summary>
    /// Контейнер криптографической информации.
    /// </summary>
    public sealed class CrlContainer
    {
        /// <summary>
        /// Lazy with the default constructor builds the single instance thread-safely. The
        /// properties themselves are not synchronized. A null property makes Pack read the same
        /// data from the repository.
        /// </summary>
        private static readonly Lazy<CrlContainer> singleton = new Lazy<CrlContainer>();

        /// <summary>Инстанс.</summary>
        public static CrlContainer Instance
        {
            get { return singleton.Value; }
        }

        /// <summary>Гетер/сетер свой р7с.</summary>
        public byte[] P7sOwnNetwork { get; set; }

        /// <summary>Гетер/сетер доверенный р7с.</summary>
        public byte[] P7sTrustedNetwork { get; set; }
    }
}
