/*
 * Converts terminal configuration between XML text and a TerminalWrapper, in both directions.
 * Deserialize accepts either a full "config" document, from which it also reads the optional
 * "inet" (USB modem) and "webproxy" sections, or a bare terminal element; in both cases it fills
 * terminal settings and servers from the "settings" and "servers" children. Serialize always
 * writes a "config" root with "terminal" first, then "webproxy" only when the proxy is set, then
 * "inet" only when the modem has something to write. The parse and build helpers mirror each
 * other, so optional attributes left out on write come back as empty or null on read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Lantevan.WinNcc.Contracts.Terminal;

namespace Lantevan.WinNcc.Contracts.ConfigSettings.Terminal
{
	public static class TerminalSerializer
	{
		public static TerminalWrapper Deserialize(string xml)
		{
			var result = new TerminalWrapper();
			var root = XElement.Parse(xml);

			XElement terminalRoot;
			// A "config" root must contain a "terminal" child, since First throws
			// InvalidOperationException when there is none. The inet and webproxy sections are
			// looked for only under this root, so a bare terminal document yields no modem or
			// proxy data.
			if (root.Name == "config")
			{
				terminalRoot = root.Elements("terminal").First();
				ParseInet(root, result);
				ParseWebProxy(root, result);
			}
			else
			{
				terminalRoot = root;
			}

			ParseTerminal(terminalRoot, result);

			return result;
		}

		public static string Serialize(TerminalWrapper wrapper)
		{
			var root = new XElement("config");
			var terminalRoot = SerializeTerminal(wrapper);
			root.Add(terminalRoot);

			// The proxy is written only when IsSet holds, meaning mode "manual" with at least one
			// server. A proxy in "off" mode or with no servers is dropped from the output, and
			// SerializeWebProxy can rely on Mode.Value being non-null.
			if (wrapper.WebProxySettings.IsSet)
			{
				var webproxyRoot = SerializeWebProxy(wrapper);
				root.Add(webproxyRoot);
			}

			// SerializeInet returns null when the modem has nothing to write, and XContainer.Add
			// ignores null content, so the root then has no "inet" child.
			var inetRoot = SerializeInet(wrapper);
			root.Add(inetRoot);

			return root.ToString();
		}

		/// <summary>
		/// Builds one "provider" element per entry and always gives it a name attribute, so Name
		/// must be non-null. Phone, user, password and address are added only when non-empty, and
		/// ParseProvider turns any missing one back into string.Empty.
		/// </summary>
		private static List<XElement> BuildPrividersList(List<TerminalMobileProviderSettings> providers)
		{
			var xElements = new List<XElement>();

			foreach (var provider in providers)
			{
				var mobileProviderElement = new XElement("provider", new XAttribute("name", provider.Name));

				if (!string.IsNullOrEmpty(provider.Phone))
					mobileProviderElement.SetAttributeValue("phone", provider.Phone);
				if (!string.IsNullOrEmpty(provider.UserName))
					mobileProviderElement.SetAttributeValue("user", provider.UserName);
				if (!string.IsNullOrEmpty(provider.Password))
					mobileProviderElement.SetAttributeValue("password", provider.Password);
				if (!string.IsNullOrEmpty(provider.AccessPointAddress))
					mobileProviderElement.SetAttributeValue("address", provider.AccessPointAddress);

				xElements.Add(mobileProviderElement);
			}

			return xElements;
		}

		private static XElement BuildProvidersXElement(List<TerminalMobileProviderSettings> providers)
		{
			return new XElement("providers", BuildPrividersList(providers));
		}

		/// <summary>
		/// Each server becomes a "server" element holding its parameters as "param" elements,
		/// followed by its USB export list. When BuildUsbExportListSection returns null, the
		/// element holds only the params, because null content is ignored.
		/// </summary>
		private static List<XElement> BuildServers(List<TerminalServerSettings> serverSettingses)
		{
			var result = serverSettingses
				.Select(x => new XElement("server", x.TerminalParameters.Select(TerminalParameterToXElement), BuildUsbExportListSection(x.UsbClasses, x.UsbIdentifiers)))
				.ToList();

			return result;
		}

		private static List<XElement> BuildSettings(TerminalSettings terminalSettings)
		{
			return terminalSettings.TerminalParameters.Select(TerminalParameterToXElement).ToList();
		}

		/// <summary>
		/// Returns null when both lists are empty, so no empty "usb_export_list" is written.
		/// Otherwise classes come first as name="class" params, then identifiers as name="device"
		/// params; for example, classes ["a"] and identifiers ["b"] give two params in that order.
		/// ParseUsbExportList splits them back by the name attribute.
		/// </summary>
		private static XElement BuildUsbExportListSection(List<string> usbClasses, List<string> usbIdentifiers)
		{
			if (!usbClasses.Any() && !usbIdentifiers.Any())
				return null;

			return new XElement("usb_export_list", new object[]
			{
				usbClasses.Select(x => new XElement("param", new XAttribute("name", "class"), new XAttribute("value", x))),
				usbIdentifiers.Select(x => new XElement("param", new XAttribute("name", "device"), new XAttribute("value", x)))
			});
		}

		/// <summary>
		/// Collects modem params in the order mode, reset_pin, pin, providers, skipping each one
		/// that is not set. A null settings object, or one with nothing set, gives an empty list,
		/// and SerializeInet then omits the "inet" section.
		/// </summary>
		private static List<XElement> BuildUsbModemSettings(TerminalUsbModemSettings terminalUsbModemSettings)
		{
			var usbModemElements = new List<XElement>();
			if (terminalUsbModemSettings == null)
				return usbModemElements;

			// Null or empty mode and pin values are left out; a null value could not go into an
			// XAttribute.
			if (!string.IsNullOrEmpty(terminalUsbModemSettings.Mode.Value))
				usbModemElements.Add(TerminalParameterToXElement(terminalUsbModemSettings.Mode));

			// reset_pin is written as a flag with only a name attribute, so ParseUsbModem never
			// reads its value.
			if (terminalUsbModemSettings.NeedsPinReset())
				usbModemElements.Add(new XElement("param", new XAttribute("name", terminalUsbModemSettings.ResetPin.Name)));

			if (!string.IsNullOrEmpty(terminalUsbModemSettings.Pin.Value))
				usbModemElements.Add(TerminalParameterToXElement(terminalUsbModemSettings.Pin));

			if (terminalUsbModemSettings.Providers != null && terminalUsbModemSettings.Providers.Any())
				usbModemElements.Add(BuildProvidersXElement(terminalUsbModemSettings.Providers));

			return usbModemElements;
		}

		/// <summary>
		/// Reads only the first "inet" element and its first "usbmodem" child. If either one is
		/// missing, the wrapper's modem settings are left as they were.
		/// </summary>
		private static void ParseInet(XElement rootElement, TerminalWrapper terminalWrapper)
		{
			var inetElement = rootElement.Elements("inet").FirstOrDefault();
			if (inetElement == null)
				return;

			var usbmodemElement = inetElement.Elements("usbmodem").FirstOrDefault();
			if (usbmodemElement != null)
				ParseUsbModem(usbmodemElement, terminalWrapper.UsbModemSettings);
		}

		/// <summary>
		/// The name attribute is required, since its Value is read directly. The four optional
		/// attributes become string.Empty when absent, matching BuildPrividersList, which omits
		/// empty ones.
		/// </summary>
		private static TerminalMobileProviderSettings ParseProvider(XElement provider)
		{
			var providerPhone = provider.Attribute("phone");
			var mobileProviderUserName = provider.Attribute("user");
			var mobileProviderPassword = provider.Attribute("password");
			var mobileProviderAddress = provider.Attribute("address");

			return new TerminalMobileProviderSettings
			{
				Name = provider.Attribute("name").Value,
				Phone = providerPhone == null ? string.Empty : providerPhone.Value,
				UserName = mobileProviderUserName == null ? string.Empty : mobileProviderUserName.Value,
				Password = mobileProviderPassword == null ? string.Empty : mobileProviderPassword.Value,
				AccessPointAddress = mobileProviderAddress == null ? string.Empty : mobileProviderAddress.Value,
			};
		}

		/// <summary>
		/// Parsed providers are appended, in document order, to the existing Providers list rather
		/// than replacing it.
		/// </summary>
		private static void ParseProvidersSettings(XElement providersElement, TerminalUsbModemSettings modemSettings)
		{
			var providerCollection = providersElement.Elements("provider")
				.Select(ParseProvider);

			foreach (var provider in providerCollection)
				modemSettings.Providers.Add(provider);
		}

		/// <summary>
		/// Every child of the servers element is taken as one server, whatever its tag. Inside a
		/// server, "param" children need both name and value attributes and are kept in order, a
		/// "usb_export_list" child sets the server's USB lists, and any other child is ignored. The
		/// server is added to the wrapper before it is filled; the same instance is then updated.
		/// </summary>
		private static void ParseServers(XElement element, TerminalWrapper wrapper)
		{
			foreach (var server in element.Elements())
			{
				var serverParameters = new TerminalServerSettings
				{
					TerminalParameters = new TerminalParameterCollection()
				};
				wrapper.ServerSettings.Add(serverParameters);

				foreach (var e in server.Elements())
				{
					if (e.Name == "param")
					{
						var name = e.Attribute("name").Value;
						var value = e.Attribute("value").Value;
						serverParameters.TerminalParameters.Add(new TerminalParameter { Name = name, Value = value });
					}

					if (e.Name == "usb_export_list")
						ParseUsbExportList(e, serverParameters);
				}
			}
		}

		/// <summary>
		/// Every child of "settings" is read as a parameter regardless of its tag name, and each
		/// one must carry both name and value attributes.
		/// </summary>
		private static void ParseSettings(XElement element, TerminalWrapper wrapper)
		{
			foreach (var param in element.Elements())
			{
				var name = param.Attribute("name").Value;
				var value = param.Attribute("value").Value;

				wrapper
					.TerminalSettings
					.TerminalParameters
					.Add(
						new TerminalParameter
						{
							Name = name,
							Value = value
						});
			}
		}

		/// <summary>
		/// Both "settings" and "servers" must be present under the terminal element, because First
		/// throws InvalidOperationException if either is missing; only the first of each is read.
		/// </summary>
		private static void ParseTerminal(XElement terminalElement, TerminalWrapper terminalWrapper)
		{
			ParseSettings(terminalElement.Elements("settings").First(), terminalWrapper);
			ParseServers(terminalElement.Elements("servers").First(), terminalWrapper);
		}

		/// <summary>
		/// Assigns new lists rather than appending, so a second usb_export_list in the same server
		/// replaces the first. Params named neither "class" nor "device" are dropped, and every
		/// param needs a name attribute.
		/// </summary>
		private static void ParseUsbExportList(XElement exportList, TerminalServerSettings serverParameters)
		{
			serverParameters.UsbClasses = exportList
				.Elements()
				.Where(x => x.Attribute("name").Value == "class")
				.Select(x => x.Attribute("value").Value)
				.ToList();

			serverParameters.UsbIdentifiers = exportList
				.Elements()
				.Where(x => x.Attribute("name").Value == "device")
				.Select(x => x.Attribute("value").Value)
				.ToList();
		}

		/// <summary>
		/// Only params named "mode", "reset_pin" and "pin" are recognised; others are skipped, and
		/// a repeated name keeps the last one. Each recognised param replaces its property with a
		/// new TerminalParameter carrying the canonical name.
		/// </summary>
		private static void ParseUsbModem(XElement modemElement, TerminalUsbModemSettings modemSettings)
		{
			var parameterCollection = modemElement.Elements("param");
			foreach (var parameter in parameterCollection)
			{
				switch (parameter.Attribute("name").Value)
				{
					case "mode":
						modemSettings.Mode = new TerminalParameter { Value = parameter.Attribute("value").Value, Name = "mode" };
						break;
					case "reset_pin":
						// The serialized reset_pin element carries no value attribute, so the
						// element being present is taken to mean a reset is requested, and
						// NeedsPinReset then sees "True".
						modemSettings.ResetPin = new TerminalParameter { Value = bool.TrueString, Name = "reset_pin" };
						break;
					case "pin":
						modemSettings.Pin = new TerminalParameter { Value = parameter.Attribute("value").Value, Name = "pin" };
						break;
				}
			}

			var providerCollection = modemElement.Elements("providers").FirstOrDefault();
			if (providerCollection != null)
				ParseProvidersSettings(providerCollection, modemSettings);
		}

		/// <summary>
		/// The mode comes from the value of the first "param" child, whatever its name attribute.
		/// Servers are read from the first "params" element, and only when its name is "servers";
		/// exclusions are read from the first "params" element named "exclusions".
		/// SerializeWebProxy always writes the servers block before any exclusions block, which is
		/// the layout this expects.
		/// </summary>
		private static void ParseWebProxy(XElement rootElement, TerminalWrapper result)
		{
			var webproxyElement = rootElement.Elements("webproxy").FirstOrDefault();

			if (webproxyElement == null)
				return;

			var paramElement = webproxyElement.Elements("param").FirstOrDefault();
			result.WebProxySettings.Mode = new TerminalParameter { Name = "mode", Value = paramElement.Attribute("value").Value };

			var serversElement = webproxyElement.Elements("params").FirstOrDefault();
			if (serversElement.Attribute("name").Value == "servers")
			{
				var servers = serversElement.Elements("server").ToList();
				servers.ForEach(server =>
				{
					// A missing port attribute becomes null, mirroring SerializeWebProxy, which
					// omits the port when it is empty.
					var portAttribute = server.Attribute("port");
					result.WebProxySettings.Servers.Add(new TerminalProxyServerSettings
					{
						Protocol = server.Attribute("protocol").Value,
						Address = server.Attribute("address").Value,
						Port = portAttribute == null ? null : portAttribute.Value
					});
				});
			}

			var exclusionsElement = webproxyElement.Elements("params")
				.FirstOrDefault(x => x.Attribute("name") != null && x.Attribute("name").Value == "exclusions");

			if (exclusionsElement != null)
			{
				var servers = exclusionsElement.Elements("exclusion").ToList();
				servers.ForEach(server =>
				{
					result.WebProxySettings.Exclusions.Add(new TerminalWebProxyExclusion { Address = server.Attribute("value").Value });
				});
			}
		}

		/// <summary>
		/// Wraps the modem params as inet/usbmodem, or returns null when there is nothing to write,
		/// so Serialize adds no section.
		/// </summary>
		private static XElement SerializeInet(TerminalWrapper wrapper)
		{
			var usbModemSettings = BuildUsbModemSettings(wrapper.UsbModemSettings);

			if (!usbModemSettings.Any())
				return null;

			return new XElement("inet", new XElement("usbmodem", usbModemSettings));
		}

		private static XElement SerializeTerminal(TerminalWrapper wrapper)
		{
			var terminalElement = new XElement(
				"terminal",
				new XElement("settings", BuildSettings(wrapper.TerminalSettings)),
				new XElement("servers", BuildServers(wrapper.ServerSettings)));
			return terminalElement;
		}

		/// <summary>
		/// Writes the mode param, then a "params" block named "servers", then a block named
		/// "exclusions" only when any exclusions exist. Servers with an empty address are skipped,
		/// and the port attribute is added only when non-empty, so a server with address "host" and
		/// an empty port is written with just protocol and address. The servers block is written
		/// even if every server was skipped, and Protocol must be non-null.
		/// </summary>
		private static XElement SerializeWebProxy(TerminalWrapper wrapper)
		{
			TerminalWebProxySettings webproxySettings = wrapper.WebProxySettings;

			var webproxy = new XElement("webproxy");
			var webproxyMode = TerminalParameterToXElement(webproxySettings.Mode);
			webproxy.Add(webproxyMode);

			var servers = new XElement("params", new XAttribute("name", "servers"));
			webproxySettings.Servers.ForEach(server =>
			{
				if (!string.IsNullOrEmpty(server.Address))
				{
					var serverElement = new XElement("server", new XAttribute("protocol", server.Protocol), new XAttribute("address", server.Address));

					if (!string.IsNullOrEmpty(server.Port))
						serverElement.Add(new XAttribute("port", server.Port));

					servers.Add(serverElement);
				}
			});
			webproxy.Add(servers);

			if (webproxySettings.Exclusions.Any())
			{
				var exclusions = new XElement("params", new XAttribute("name", "exclusions"));
				webproxySettings.Exclusions.ForEach(server =>
				{
					exclusions.Add(new XElement("exclusion", new XAttribute("value", server.Address)));
				});
				webproxy.Add(exclusions);
			}

			return webproxy;
		}

		/// <summary>
		/// Both Name and Value must be non-null, because the XAttribute constructor throws
		/// ArgumentNullException for a null value.
		/// </summary>
		private static XElement TerminalParameterToXElement(TerminalParameter parameter)
		{
			return new XElement("param", new XAttribute("name", parameter.Name), new XAttribute("value", parameter.Value));
		}
	}
}
