/*
 * XML-serialized proxy server entry written as a "server" element with address, port and protocol
 * attributes; the port is kept as text, not a number.
 */
using System.Xml.Serialization;

namespace Lantevan.WinNcc.Contracts.ConfigSettings.Terminal
{
    [XmlType("server")]
    public class TerminalProxyServerSettings
    {
        #region Constants

        public const string All = "all";

        #endregion

        [XmlAttribute("address")]
        public string Address { get; set; }

        [XmlAttribute("port")]
        public string Port { get; set; }

        [XmlAttribute("protocol")]
        public string Protocol { get; set; }

        /// <summary>
        /// Lists the four accepted protocol names in lowercase.
        /// </summary>
        public static readonly string[] ProtocolTypes =
            {
                "ftp",
                "http",
                "socks",
                "ssl"
            };
    }
}
