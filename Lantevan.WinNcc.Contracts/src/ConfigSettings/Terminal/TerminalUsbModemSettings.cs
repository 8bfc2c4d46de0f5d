/*
 * Holds USB modem settings: the mode, the PIN, a PIN-reset flag and the mobile providers, which
 * TerminalSerializer reads and writes under inet/usbmodem.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Lantevan.WinNcc.Contracts.Terminal;

namespace Lantevan.WinNcc.Contracts.ConfigSettings.Terminal
{
	[Serializable]
	[XmlType("usbmodem")]
	public class TerminalUsbModemSettings
	{
		/// <summary>
		/// Each parameter starts with only its name set, and Providers starts empty, so the
		/// serializer can add to it without a null check.
		/// </summary>
		public TerminalUsbModemSettings()
		{
			Mode = new TerminalParameter { Name = "mode" };
			Pin = new TerminalParameter { Name = "pin" };
			ResetPin = new TerminalParameter { Name = "reset_pin" };
			Providers = new List<TerminalMobileProviderSettings>();
		}

		public TerminalParameter Mode { get; set; }

		public TerminalParameter Pin { get; set; }

		[XmlArray("servers")]
		[XmlArrayItem("server")]
		public List<TerminalMobileProviderSettings> Providers { get; set; }

		public TerminalParameter ResetPin { get; set; }

		/// <summary>
		/// Returns true only when ResetPin.Value parses as boolean true, for example "True" or
		/// "true"; null, "False" or text such as "yes" all give false.
		/// </summary>
		public bool NeedsPinReset()
		{
			if (ResetPin.Value == null)
				return false;

			bool boolValue;
			if (bool.TryParse(ResetPin.Value, out boolValue))
				return boolValue;

			return false;
		}
	}
}
