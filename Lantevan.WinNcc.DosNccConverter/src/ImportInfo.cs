namespace Lantevan.WinNcc.DosNccConverter
{
    using System;

    using Lantevan.WinNcc.Contracts.Enumerations;

    /// <summary>
    /// Информация об импорте.
    /// </summary>
    public class ImportInfo
    {
        /// <summary>
        /// Defaults to true so imports that never evaluate the target network, such as MFTP
        /// exchange, count as addressed to our network.
        /// </summary>
        public ImportInfo()
        {
            this.ImportToOurNetwork = true;
        }
        /// <summary>
        /// Gets or sets the comment.
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Gets or sets the creation time.
        /// </summary>
        public DateTime CreationTime { get; set; }

        /// <summary>
        /// Gets or sets the file name.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Gets or sets the gateway identifier.
        /// </summary>
        public int GatewayIdentifier { get; set; }

        /// <summary>
        /// Gets or sets the name of the gateway.
        /// </summary>
        public string GatewayName { get; set; }

        /// <summary>
        /// Gets or sets the gateway number.
        /// </summary>
        public int GatewayNumber { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [import to our network].
        /// </summary>
        public bool ImportToOurNetwork { get; set; }

        /// <summary>
        /// Gets or sets the type of the load.
        /// </summary>
        /// <value>The type of the load.</value>
        public LoadType LoadType { get; set; }

        /// <summary>
        /// Gets or sets the network number.
        /// </summary>
        public int NetworkNumber { get; set; }

        /// <summary>
        /// Gets or sets the software version.
        /// </summary>
        public string SoftwareVersion { get; set; }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        public int Version { get; set; }
    }
}
