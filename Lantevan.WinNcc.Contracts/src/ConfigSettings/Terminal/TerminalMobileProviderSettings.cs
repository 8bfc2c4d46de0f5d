/*
 * XML-serialized settings for one mobile provider, written as a "provider" element whose values
 * are all attributes.
 */
using System.Xml.Serialization;

namespace Lantevan.WinNcc.Contracts.ConfigSettings.Terminal
{
    [XmlType("provider")]
    public class TerminalMobileProviderSettings
    {
        [XmlAttribute("address")]
        public string AccessPointAddress { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("password")]
        public string Password { get; set; }

        [XmlAttribute("phone")]
        public string Phone { get; set; }

        [XmlAttribute("user")]
        public string UserName { get; set; }

        /// <summary>
        /// MemberwiseClone makes a shallow copy; since every property is an immutable string,
        /// changing the copy never affects the original.
        /// </summary>
        public TerminalMobileProviderSettings Clone()
        {
            return (TerminalMobileProviderSettings) MemberwiseClone();
        }
    }
}
