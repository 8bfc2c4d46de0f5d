/*
 * Holds web proxy settings: a mode, the proxy servers and the address exclusions. IsSet decides
 * whether TerminalSerializer writes the section at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Lantevan.WinNcc.Contracts.Terminal;

namespace Lantevan.WinNcc.Contracts.ConfigSettings.Terminal
{
	[Serializable]
	[XmlType("webproxy")]
	public class TerminalWebProxySettings
	{
		public const string ModeManual = "manual";

		public const string ModeOff = "off";

		public const int MaxExclusionsCount = 100;

		public TerminalWebProxySettings()
		{
			Mode = new TerminalParameter { Name = "mode" };
			Servers = new List<TerminalProxyServerSettings>();
			Exclusions = new List<TerminalWebProxyExclusion>();
		}

		/// <summary>
		/// True only when the mode is exactly "manual" (the comparison is case-sensitive) and at
		/// least one server exists; for example, mode "off" with two servers gives false.
		/// </summary>
		public bool IsSet
		{
			get { return Mode.Value == ModeManual && Servers.Any(); }
		}

		public TerminalParameter Mode { get; set; }

		[XmlArray("servers")]
		[XmlArrayItem("server")]
		public List<TerminalProxyServerSettings> Servers { get; set; }

		public List<TerminalWebProxyExclusion>  Exclusions { get; set; }
	}
}
