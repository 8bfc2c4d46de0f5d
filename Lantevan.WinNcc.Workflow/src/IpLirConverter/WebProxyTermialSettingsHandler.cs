/*
 * Turns the last of a set of command-line strings into web proxy settings for a workstation and
 * returns the strings it did not apply. Handle passes that string to the base Parse to get
 * key/value pairs. ConvertSettings builds the settings from the mode, server_address and exclusion
 * keys, and IsValid checks them. Only settings that pass are written back through a
 * TerminalWrapper built from the workstation's current terminal settings.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.ConfigSettings.Terminal;
using Lantevan.WinNcc.Contracts.Terminal;
using Lantevan.WinNcc.Contracts.Validation;
using Lantevan.WinNcc.Core.Validation;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Workflow.IpLirConverter
{
	/// <summary>
	/// Получает с помощью <see cref="WebProxyTermialSettingsHandler.Handle(IEnumerable{string}, Workstation, IEntityRepository)"/>
	/// настройки веб-прокси из командной строки (think).
	/// </summary>
	public class WebProxyTermialSettingsHandler : IplirTermialSettingsHandlerBase
	{
		private const string Exclusion = "exclusion";
		private const string Mode = "mode";
		private const string ServerAddress = "server_address";

		/// <inheritdoc />
		public override List<string> Handle(IEnumerable<string> stringsToParse, Workstation workstation,
			IEntityRepository repository)
		{
			var unhandled = new List<string>();
			var webProxyParametersString = stringsToParse.Last();
			// Strings are compared by value, so any earlier string equal to the last one is
			// skipped here as well. Last requires a non-empty sequence.
			foreach (var s in stringsToParse)
			{
				if (s != webProxyParametersString)
				{
					unhandled.Add(s);
				}
			}

			var parseResult = Parse(webProxyParametersString, false);
			// If parsing fails, the proxy string joins the unhandled list and the workstation is
			// not changed.
			if (!parseResult.Success)
			{
				unhandled.Add(webProxyParametersString);
				return unhandled;
			}

			Dictionary<string, string> dosWebProxySettings = parseResult.Data;
			TerminalWebProxySettings newSettings = ConvertSettings(dosWebProxySettings);

			// Null settings (an empty dictionary, an unknown key or a missing mode) also fail
			// here, so bad input is reported back instead of being applied.
			if (IsValid(newSettings))
			{
				var wrapper = TerminalWrapper.CreateFromXml(workstation.GetTerminalSettings().Settings);
				wrapper.WebProxySettings = newSettings;
				workstation.SetConfigSettings(wrapper);
			}
			else
			{
				unhandled.Add(webProxyParametersString);
			}

			return unhandled;
		}

		private static bool HasNoMainProtocol(List<TerminalProxyServerSettings> servers)
		{
			// This returns true only when there is at least one server and none uses "all" or
			// "http"; an empty list passes.
			return servers.Count > 0 && !servers.Any(x => x.Protocol == "all" || x.Protocol == "http");
		}

		private static bool HasWrongSetOfProtocols(List<TerminalProxyServerSettings> servers)
		{
			if (HasNoMainProtocol(servers))
			{
				return true;
			}

			// Example: [http, https] has no "all", and its two distinct protocols match its two
			// servers, so it is accepted. [http, http] is a duplicate and is rejected. [all] alone
			// is accepted. [all, https] skips this branch and is rejected below.
			if (!servers.Any(x => x.Protocol == "all") || servers.Count <= 1)
			{
				return servers.Count != servers.Select(x => x.Protocol).Distinct().Count();
			}

			return true;
		}

		private List<TerminalWebProxyExclusion> ConvertExclusions(Dictionary<string, string> dosWebProxySettings)
		{
			var exclusions = new List<TerminalWebProxyExclusion>();
			if (!dosWebProxySettings.ContainsKey(Exclusion))
			{
				return exclusions;
			}

			// Items are lowercased but not trimmed, so spaces after commas stay in each address.
			var sourceExclusions = dosWebProxySettings[Exclusion].Split(',');
			foreach (var sourceExclusion in sourceExclusions)
			{
				exclusions.Add(new TerminalWebProxyExclusion
				{
					Address = sourceExclusion.ToLowerInvariant()
				});
			}
			return exclusions;
		}

		private List<TerminalProxyServerSettings> ConvertServers(Dictionary<string, string> dosWebProxySettings)
		{
			var servers = new List<TerminalProxyServerSettings>();
			if (!dosWebProxySettings.ContainsKey(ServerAddress))
			{
				return servers;
			}

			var sourceServers = dosWebProxySettings[ServerAddress].Split(',');
			foreach (var sourceServer in sourceServers)
			{
				// For example, "http:proxy:8080" gives protocol http, address proxy and port 8080.
				// With four or more parts, no port is set.
				var serverInfo = sourceServer.Split(':');
				if (serverInfo.Length < 2)
				{
					// One malformed entry discards the whole list. IsValid then rejects manual
					// mode because it has no servers.
					return new List<TerminalProxyServerSettings>();
				}

				var serverSettings = new TerminalProxyServerSettings
				{
					Protocol = serverInfo[0].ToLowerInvariant(),
					Address = serverInfo[1].ToLowerInvariant()
				};

				if (serverInfo.Length == 3)
				{
					serverSettings.Port = serverInfo[2].Trim();
				}

				servers.Add(serverSettings);
			}
			return servers;
		}

		private TerminalWebProxySettings ConvertSettings(Dictionary<string, string> dosWebProxySettings)
		{
			if (!dosWebProxySettings.Any() || HasNotSupportedKeys(dosWebProxySettings))
			{
				return null;
			}

			var newSettings = new TerminalWebProxySettings();
			if (!dosWebProxySettings.ContainsKey(Mode))
			{
				return null;
			}
			var newMode = dosWebProxySettings["mode"].ToLowerInvariant();
			// For any mode other than manual, the settings are returned without servers or
			// exclusions.
			if (newMode != "manual")
			{
				return newSettings;
			}

			newSettings.Mode = new TerminalParameter
			{
				Name = Mode,
				Value = newMode
			};

			newSettings.Servers = ConvertServers(dosWebProxySettings);
			newSettings.Exclusions = ConvertExclusions(dosWebProxySettings);

			return newSettings;
		}

		private bool HasNotSupportedKeys(Dictionary<string, string> dosWebProxySettings)
		{
			var supportedKeys = new[] { Mode, ServerAddress, Exclusion };
			return dosWebProxySettings.Any(x => !supportedKeys.Contains(x.Key));
		}

		private bool IsAddressValid(string value)
		{
			if (string.IsNullOrWhiteSpace(value))
			{
				return false;
			}

			return DnsNameValidator.ValidateUnicodeDnsName(value) || IpAddressValidator.Validate(value);
		}

		private bool IsExclusionAddressValid(string address)
		{
			return IpAddressValidator.ValidateWithOptionalMask(address) ||
				   DnsNameValidator.ValidateExtendedUnicodeDnsName(address);
		}

		private bool IsPortValid(string value)
		{
			if (string.IsNullOrWhiteSpace(value))
			{
				// A missing port is allowed. Only a port that was supplied is checked.
				return true;
			}

			return PortValidator.Validate(value);
		}

		private bool IsProtocolValid(string protocol)
		{
			return protocol == "all" || TerminalProxyServerSettings.ProtocolTypes.Contains(protocol);
		}

		private bool IsServerValid(TerminalProxyServerSettings server)
		{
			return IsProtocolValid(server.Protocol) && IsAddressValid(server.Address) && IsPortValid(server.Port);
		}

		private bool IsValid(TerminalWebProxySettings newSettings)
		{
			if (newSettings == null)
			{
				return false;
			}

			if (newSettings.Mode.Value == "manual" && newSettings.Servers.Count == 0)
			{
				return false;
			}

			// Up to 99 exclusions are accepted; 100 or more fail.
			if (newSettings.Exclusions.Count >= 100)
			{
				return false;
			}

			if (newSettings.Servers.Any(x => !IsServerValid(x)))
			{
				return false;
			}

			// This runs after each server is checked, so the protocol-set rules only see protocols
			// that are already known.
			if (HasWrongSetOfProtocols(newSettings.Servers))
			{
				return false;
			}

			if (newSettings.Exclusions.Any(x => !IsExclusionAddressValid(x.Address)))
			{
				return false;
			}
			return true;
		}
	}
}
