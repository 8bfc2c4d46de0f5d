/*
 * Turns parameter strings that describe terminal servers into server entries in a workstation's
 * terminal configuration. Handle loads a TerminalWrapper from the workstation's ViPNetTerminal
 * config settings. Each string is parsed by the base class Parse into a key/value dictionary and
 * checked by Validate. If it passes, Apply builds a TerminalServerSettings from it and appends it
 * to the wrapper; otherwise the string is returned as discarded. The protocol key (rdp, ica, http,
 * https or ibs-vdi) carries the server address, and several other keys are accepted only with
 * particular protocols. When the strings are done, FixDefaultServers leaves exactly one server
 * marked as default whenever the wrapper holds any servers.
 */
namespace Lantevan.WinNcc.Workflow.IpLirConverter
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;

    using Contracts.Terminal;
    using Contracts.Validation;
    using Core;
    using Core.Validation;
    using Edm;

    using NHibernate.Util;

    /// <summary>
    /// Holds no per-call state: its fields are readonly regexes and a fixed key set, and each
    /// Handle call works on the workstation and repository passed to it.
    /// </summary>
    public sealed class ServerParametersTerminalSettingsHandler : IplirTermialSettingsHandlerBase
    {
        /// <summary>
        /// Compared with &lt;=, so a 255-character password passes and a 256-character one is
        /// rejected.
        /// </summary>
        private const int MaxPasswordLength = 255;
        /// <summary>
        /// Limits the number of comma-separated entries: 20 classes pass and 21 are rejected.
        /// </summary>
        private const int MaxUsbClasses = 20;
        private const int MaxUsbDevices = 20;
        /// <summary>
        /// Minimum width and height for the pixel form of window geometry: "100x100" passes,
        /// "99x100" fails.
        /// </summary>
        private const int MinimalHeightResolution = 100;
        /// <summary>
        /// Lower bound for the percent form of window geometry, whose regex already caps it at 100.
        /// </summary>
        private const int MinimalPercent = 10;
        private const int MinimalWidthResolution = 100;

        /// <summary>
        /// Matches a 0x or 0X prefix followed by exactly eight hex digits, captured as group 1.
        /// Such a value is treated as a node identifier rather than an IP or DNS address:
        /// "0X1A2B3C4D" captures "1A2B3C4D".
        /// </summary>
        private readonly Regex hexNumberRegex = new Regex("^0[xX]([0-9a-fA-F]{8})$", RegexOptions.Compiled);

        /// <summary>
        /// Whitelist checked by ValidateUnknownKeys: one key outside this set rejects the whole
        /// string. The protocol names are listed because the protocol appears as a key whose value
        /// is the server address. The default comparer is ordinal and case-sensitive.
        /// </summary>
        private readonly HashSet<string> knownKeys = new HashSet<string>(new[]
                                                                         {
                                                                             // общие ключи
                                                                             "autoconnect",
                                                                             "ac",
                                                                             "auto-connect",
                                                                             "windowgeometry",
                                                                             "wg",
                                                                             "window-geometry",
                                                                             "title",
                                                                             "t",
                                                                             "path",
                                                                             "user",
                                                                             "u",
                                                                             "port",
                                                                             "domain",
                                                                             "d",
                                                                             "password",
                                                                             "p",
                                                                             "citrix-type",
                                                                             "ctx",
                                                                             "default",

                                                                             // ключи для rdp
                                                                             "rdp-client",
                                                                             "usb-export-classes",
                                                                             "usbclasses",
                                                                             "usb-export-devices",
                                                                             "usbdevices",
                                                                             "application",
                                                                             "a",
                                                                             "app",
                                                                             "vmware-conn-proto",
                                                                             "vcp",
                                                                             "vmware-pool",
                                                                             "ssl-verification-mode",
                                                                             "svm",
                                                                             "usb-export-technology",
                                                                             "usbtech",
                                                                             "reserve-address",
                                                                             "ra",
                                                                             "citrix-kiosk",
                                                                             "citrix-cfg-download-path",
                                                                             "ccdpath",
                                                                             "citrix-cfg-download-proto",
                                                                             "ccdproto",

                                                                             // возможные значения для протокола
                                                                             "rdp",
                                                                             "ica",
                                                                             "http",
                                                                             "https",
                                                                             "ibs-vdi"
                                                                         });

        /// <summary>
        /// Decode turns each "%%" into "%", and spaceRegex then turns each "%20" into a space.
        /// </summary>
        private readonly Regex persentRegex = new Regex("%%", RegexOptions.Compiled);
        private readonly Regex spaceRegex = new Regex("%20", RegexOptions.Compiled);

        /// <summary>
        /// Returns the input strings that were not applied. Empty input returns before the
        /// workstation is read, so only non-empty input needs a ViPNetTerminal config setting to
        /// exist; without one, First throws InvalidOperationException.
        /// </summary>
        public override List<string> Handle(IEnumerable<string> stringsToParse, Workstation workstation, IEntityRepository repository)
        {
            var discardedStrings = new List<string>();
            if (!stringsToParse.Any())
            {
                return discardedStrings;
            }

            var terminalConfigSettings =
                workstation.ConfigSettings.First(
                    x => x.ConfigSettingsType == Contracts.Enumerations.ConfigSettingsType.ViPNetTerminal);
            // A single wrapper collects every accepted server, appended in input order after the
            // servers already present in the stored XML.
            var terminalWrapper = TerminalWrapper.CreateFromXml(terminalConfigSettings.Settings);

            foreach (var s in stringsToParse)
            {
                // A string that fails to parse is discarded without validation; Data is read only
                // after Success.
                var parseResult = Parse(s, false);
                if (!parseResult.Success)
                {
                    discardedStrings.Add(s);
                    continue;
                }

                var settings = parseResult.Data;

                // Validation runs before Apply because the setters assume values are already
                // checked, such as a port in range or a password free of '%'.
                if (Validate(settings, repository))
                {
                    Apply(terminalWrapper, settings);
                    // Writes the wrapper back after each accepted string, so the workstation holds
                    // every server applied so far.
                    workstation.SetConfigSettings(terminalWrapper);
                }
                else
                {
                    discardedStrings.Add(s);
                }
            }

            // Runs even when no string was accepted, because the servers already stored may have
            // no default or several.
            FixDefaultServers(workstation, terminalWrapper);

            return discardedStrings;
        }

        private void Apply(TerminalWrapper terminalWrapper, Dictionary<string, string> settings)
        {
            var newSettings = new TerminalServerSettings();

            // With no protocol key, nothing is appended. Validate already rejects this case
            // through ValidateServer.
            var protocol = GetProtocol(settings);
            if (protocol == null)
            {
                return;
            }

            // Each setter writes its field only when its key is present, so absent keys leave the
            // defaults of the new TerminalServerSettings.
            this.SetServer(settings, newSettings, protocol);
            this.SetAutoconnect(settings, newSettings);
            this.SetWindowgeometry(settings, newSettings);
            this.SetTitle(settings, newSettings);
            this.SetPath(settings, newSettings);
            this.SetPort(settings, newSettings);
            this.SetUser(settings, newSettings);
            this.SetDomain(settings, newSettings);
            this.SetPassword(settings, newSettings);
            this.SetCitrix(settings, newSettings);
            this.SetIsDefault(settings, newSettings);
            this.SetUsbClasses(settings, newSettings);
            this.SetUsbDevices(settings, newSettings);
            this.SetRdpClient(settings, newSettings);
            this.SetApplication(settings, newSettings);

            // These keys have no dedicated field. Each group adds at most one TerminalParameter,
            // named after the first alias found and holding the raw value, which is neither
            // decoded nor lowercased.
            this.SetUserDefined(settings, newSettings, new[] { "vmware-conn-proto", "vcp" });
            this.SetUserDefined(settings, newSettings, new[] { "vmware-pool" });
            this.SetUserDefined(settings, newSettings, new[] { "ssl-verification-mode", "svm" });
            this.SetUserDefined(settings, newSettings, new[] { "usb-export-technology", "usbtech" });
            this.SetUserDefined(settings, newSettings, new[] { "reserve-address", "ra" });
            this.SetUserDefined(settings, newSettings, new[] { "citrix-kiosk" });
            this.SetUserDefined(settings, newSettings, new[] { "citrix-cfg-download-path", "ccdpath" });
            this.SetUserDefined(settings, newSettings, new[] { "citrix-cfg-download-proto", "ccdproto" });

            terminalWrapper.ServerSettings.Add(newSettings);
        }

        /// <summary>
        /// The order of replacements matters. "a%%20b" becomes "a%20b" after the first step and "a
        /// b" after the second.
        /// </summary>
        private string Decode(string value)
        {
            var result = this.persentRegex.Replace(value, "%");
            result = this.spaceRegex.Replace(result, " ");

            return result;
        }

        /// <summary>
        /// Checked in the order id, ip, dns. Returns an empty string when nothing matches, though
        /// ValidateServer rejects such addresses before Apply runs.
        /// </summary>
        private string FindAddressType(string server)
        {
            if (this.hexNumberRegex.IsMatch(server))
            {
                return "id";
            }

            if (IpAddressValidator.Validate(server))
            {
                return "ip";
            }

            if (DnsNameValidator.Validate(server))
            {
                return "dns";
            }

            return string.Empty;
        }

        /// <summary>
        /// Only the exact value "on" counts as default, and SetIsDefault lowercases input, so "ON"
        /// is counted. If the servers are flagged on, off, on, the third becomes off. If none is
        /// flagged, the first server becomes default.
        /// </summary>
        private void FixDefaultServers(Workstation workstation, TerminalWrapper terminalWrapper)
        {
            if (terminalWrapper.ServerSettings.Count == 0)
            {
                return;
            }

            var defaultServers = terminalWrapper.ServerSettings.Where(x => x.IsDefaultServer == "on").ToList();
            if (defaultServers.Count == 1)
            {
                return;
            }

            if (!defaultServers.Any())
            {
                terminalWrapper.ServerSettings.First().IsDefaultServer = "on";
            }
            else
            {
                defaultServers.First().IsDefaultServer = "on";
                // ForEach here is the NHibernate.Util extension over IEnumerable.
                defaultServers.Skip(1).ForEach(x => x.IsDefaultServer = "off");
            }

            // Saves only when flags were changed; the early returns leave the workstation as it
            // is.
            workstation.SetConfigSettings(terminalWrapper);
        }

        /// <summary>
        /// If several protocol keys are present, the earliest in this list wins: with both "http"
        /// and "rdp", "rdp" is returned.
        /// </summary>
        private string GetProtocol(Dictionary<string, string> settings)
        {
            var protocols = new List<string> { "rdp", "ica", "http", "https", "ibs-vdi" };
            foreach (var keyValue in protocols.Where(settings.ContainsKey))
            {
                return keyValue;
            }

            return null;
        }

        private string ParseApplication(Dictionary<string, string> settings)
        {
            return this.ParseKeys(new List<string> { "application", "a", "app" }, settings);
        }

        private string ParseAutoConnect(Dictionary<string, string> settings)
        {
            return this.ParseKeys(new[] { "autoconnect", "ac", "auto-connect" }, settings);
        }

        private string ParseCitrix(Dictionary<string, string> settings)
        {
            return this.ParseKeys(new List<string> { "citrix-type", "ctx" }, settings);
        }

        private string ParseDomain(Dictionary<string, string> settings)
        {
            return this.ParseKeys(new List<string> { "domain", "d" }, settings);
        }

        private string ParseIsDefault(Dictionary<string, string> settings)
        {
            return this.ParseKeys(new List<string> { "default" }, settings);
        }

        /// <summary>
        /// Aliases are tried in list order and the first present one wins, so "autoconnect" is
        /// preferred over "ac". Returns null only when no alias is present; an empty value still
        /// counts as present.
        /// </summary>
        private string ParseKeys(IEnumerable<string> keys, Dictionary<string, string> settings)
        {
            foreach (var key in keys.Where(settings.ContainsKey))
            {
                return settings[key];
            }

            return null;
        }

        private string ParsePassword(Dictionary<string, string> settings)
        {
            return this.ParseKeys(new List<string> { "password", "p" }, settings);
        }

        private string ParsePath(Dictionary<string, string> settings)
        {
            return this.ParseKeys(new List<string> { "path" }, settings);
        }

        private string ParsePort(Dictionary<string, string> settings)
        {
            return this.ParseKeys(new List<string> { "port" }, settings);
        }

        private string ParseRdpClient(Dictionary<string, string> settings)
        {
            return this.ParseKeys(new List<string> { "rdp-client" }, settings);
        }

        /// <summary>
        /// Returns the raw value of the winning protocol key. Hex identifiers get their prefix
        /// normalised to a lowercase "0x", and the digits keep their case.
        /// </summary>
        private string ParseServer(Dictionary<string, string> settings)
        {
            var protocol = this.GetProtocol(settings);
            if (protocol == null)
            {
                return null;
            }

            var value = settings[protocol];

            var hexMatch = this.hexNumberRegex.Match(value);
            if (!hexMatch.Success)
            {
                return value;
            }

            return string.Format("0x{0}", hexMatch.Groups[1].Value);
        }

        private List<string> ParseUsbClasses(Dictionary<string, string> settings)
        {
            var value = this.ParseKeys(new List<string> { "usb-export-classes", "usbclasses" }, settings);

            if (value == null)
            {
                return new List<string>();
            }

            // Split keeps empty entries, so "08," yields "08" and "". The empty entry then fails
            // ValidateUsbClasses and the whole string is discarded.
            return value.Split(',').ToList();
        }

        private List<string> ParseUsbDevices(Dictionary<string, string> settings)
        {
            var value = this.ParseKeys(new List<string> { "usb-export-devices", "usbdevices" }, settings);

            if (value == null)
            {
                return new List<string>();
            }

            return value.Split(',').ToList();
        }

        private string ParseUser(Dictionary<string, string> settings)
        {
            return this.ParseKeys(new List<string> { "user", "u" }, settings);
        }

        private string ParseWindowGeometry(Dictionary<string, string> settings)
        {
            return this.ParseKeys(
                new List<string> { "windowgeometry", "wg", "window-geometry" }, settings);
        }

        /// <summary>
        /// Decoded and stored as the Citrix application name; ValidateApplication lets this key
        /// through only with the ica protocol.
        /// </summary>
        private void SetApplication(Dictionary<string, string> settings, TerminalServerSettings newSettings)
        {
            var value = this.ParseApplication(settings);

            if (value != null)
            {
                newSettings.CitrixApplicationName = this.Decode(value);
            }
        }

        private void SetAutoconnect(Dictionary<string, string> settings, TerminalServerSettings newSettings)
        {
            var value = this.ParseAutoConnect(settings);

            if (value != null)
            {
                newSettings.Autoconnect = value.ToLowerInvariant();
            }
        }

        private void SetCitrix(Dictionary<string, string> settings, TerminalServerSettings newSettings)
        {
            var value = this.ParseCitrix(settings);

            if (value != null)
            {
                newSettings.CitrixServerType = value.ToLowerInvariant();
            }
        }

        private void SetDomain(Dictionary<string, string> settings, TerminalServerSettings newSettings)
        {
            var domain = this.ParseDomain(settings);

            if (domain != null)
            {
                newSettings.Domain = this.Decode(domain);
            }
        }

        private void SetIsDefault(Dictionary<string, string> settings, TerminalServerSettings newSettings)
        {
            var value = this.ParseIsDefault(settings);

            if (value != null)
            {
                newSettings.IsDefaultServer = value.ToLowerInvariant();
            }
        }

        private void SetPassword(Dictionary<string, string> settings, TerminalServerSettings newSettings)
        {
            var password = this.ParsePassword(settings);

            if (password != null)
            {
                // Stored undecoded. ValidatePassword forbids '%', so the value cannot contain
                // escapes.
                newSettings.Password = password;
            }
        }

        private void SetPath(Dictionary<string, string> settings, TerminalServerSettings newSettings)
        {
            var value = this.ParsePath(settings);

            if (value != null)
            {
                // Stored as given, because ValidatePath forbids '%' and whitespace.
                newSettings.UrlPath = value;
            }
        }

        private void SetPort(Dictionary<string, string> settings, TerminalServerSettings newSettings)
        {
            var value = this.ParsePort(settings);

            if (value != null)
            {
                // Kept as a string; ValidatePort has already confirmed that it parses to a value
                // from 1 to 65535.
                newSettings.Port = value;
            }
        }

        private void SetRdpClient(Dictionary<string, string> settings, TerminalServerSettings newSettings)
        {
            var value = this.ParseRdpClient(settings);
            if (value != null)
            {
                newSettings.RdpApplicationName = value.ToLowerInvariant();
            }
        }

        private void SetServer(
            Dictionary<string, string> settings, TerminalServerSettings newSettings, string protocol)
        {
            // Reads the address again through ParseServer, which gives the normalised hex form
            // that FindAddressType and Address both receive.
            string server = this.ParseServer(settings);

            newSettings.Protocol = protocol;
            newSettings.AddressType = this.FindAddressType(server);
            newSettings.Address = server;
        }

        private void SetTitle(Dictionary<string, string> settings, TerminalServerSettings newSettings)
        {
            // "title" is preferred over "t"; the value is decoded so that "%20" becomes a space.
            var keys = new List<string> { "title", "t" };
            foreach (var key in keys.Where(settings.ContainsKey))
            {
                newSettings.DisplayName = this.Decode(settings[key]);
                return;
            }
        }

        private void SetUsbClasses(Dictionary<string, string> settings, TerminalServerSettings newSettings)
        {
            var classes = this.ParseUsbClasses(settings);

            // Assigned only when the list is non-empty. Split always yields at least one entry, so
            // a present key always gets assigned.
            if (classes.Any())
            {
                newSettings.UsbClasses = classes;
            }
        }

        private void SetUsbDevices(Dictionary<string, string> settings, TerminalServerSettings newSettings)
        {
            var devices = this.ParseUsbDevices(settings);

            if (devices.Any())
            {
                newSettings.UsbIdentifiers = devices;
            }
        }

        private void SetUser(Dictionary<string, string> settings, TerminalServerSettings newSettings)
        {
            var user = this.ParseUser(settings);

            if (user != null)
            {
                newSettings.UserName = this.Decode(user);
            }
        }

        private void SetUserDefined(
            Dictionary<string, string> settings, TerminalServerSettings newSettings, string[] keys)
        {
            // The break stops after the first alias present, so a string holding both "vcp" and
            // "vmware-conn-proto" records only "vmware-conn-proto".
            foreach (var key in keys.Where(settings.ContainsKey))
            {
                newSettings.TerminalParameters.Add(
                    new TerminalParameter { Name = key, Value = settings[key] });
                break;
            }
        }

        private void SetWindowgeometry(Dictionary<string, string> settings, TerminalServerSettings newSettings)
        {
            var value = this.ParseWindowGeometry(settings);

            if (value != null)
            {
                newSettings.WindowGeometry = value.ToLowerInvariant();
            }
        }

        /// <summary>
        /// Evaluated with &amp;&amp; short-circuiting, so the first failing check decides the
        /// result. The server check also rejects strings that have no protocol key. Only
        /// ValidateServer uses the repository.
        /// </summary>
        private bool Validate(Dictionary<string, string> settings, IEntityRepository repository)
        {
            return this.ValidateUnknownKeys(settings) &&
                   this.ValidateServer(settings, repository) &&
                   this.ValidateWindowGeometry(settings) &&
                   this.ValidatePassword(settings) &&
                   this.ValidateUsbClasses(settings) &&
                   this.ValidateUsbDevices(settings) &&
                   this.ValidateAutoconnect(settings) &&
                   this.ValidatePath(settings) &&
                   this.ValidateDomain(settings) &&
                   this.ValidateCitrixType(settings) &&
                   this.ValidatePort(settings) &&
                   this.ValidateIsDefault(settings) &&
                   this.ValidateRdpClient(settings) &&
                   this.ValidateApplication(settings);
        }

        private bool ValidateApplication(Dictionary<string, string> settings)
        {
            var value = this.ParseApplication(settings);

            // An application key is accepted only when the protocol is ica.
            return value == null || GetProtocol(settings) == "ica";
        }

        private bool ValidateAutoconnect(Dictionary<string, string> settings)
        {
            var value = this.ParseAutoConnect(settings);

            if (value == null)
            {
                return true;
            }

            // Matched case-insensitively, and SetAutoconnect stores the value lowercased.
            return Regex.IsMatch(value, "^(on|off)$", RegexOptions.IgnoreCase);
        }

        private bool ValidateCitrixType(Dictionary<string, string> settings)
        {
            var validateCTX = this.ParseCitrix(settings);

            if (validateCTX == null)
            {
                return true;
            }

            // Citrix type requires the ica protocol and a value of farm or server, matched in any
            // case.
            return GetProtocol(settings) == "ica" && Regex.IsMatch(validateCTX, "^(farm|server)$", RegexOptions.IgnoreCase);
        }

        private bool ValidateDomain(Dictionary<string, string> settings)
        {
            var validateDomain = this.ParseDomain(settings);
            if (validateDomain == null)
            {
                return true;
            }

            var protocol = GetProtocol(settings);

            // Only the protocol is checked here, not the domain value itself: the domain is
            // allowed with rdp, ica or ibs-vdi.
            return protocol == "rdp" || protocol == "ica" || protocol == "ibs-vdi";
        }

        private bool ValidateIsDefault(Dictionary<string, string> settings)
        {
            var value = this.ParseIsDefault(settings);

            if (value == null)
            {
                return true;
            }

            return Regex.IsMatch(value, "^(on|off)$", RegexOptions.IgnoreCase);
        }

        private bool ValidatePassword(Dictionary<string, string> settings)
        {
            var password = this.ParsePassword(settings);

            if (password == null)
            {
                return true;
            }

            // The password needs a user key alongside it. The regex needs at least one character
            // and excludes Cyrillic letters, whitespace and '%', so an empty password is rejected.
            return this.ParseUser(settings) != null &&
                   Regex.IsMatch(password, "^[^А-Яа-яЁё\\s%]+$") &&
                   password.Length <= MaxPasswordLength;
        }

        private bool ValidatePath(Dictionary<string, string> settings)
        {
            var value = this.ParsePath(settings);

            if (value == null)
            {
                return true;
            }

            var protocol = GetProtocol(settings);

            // A path is allowed only with http or https and must not contain Cyrillic letters,
            // whitespace or '%'.
            return (protocol == "http" || protocol == "https") &&
                   Regex.IsMatch(value, "^[^А-Яа-яЁё\\s%]+$", RegexOptions.IgnoreCase);
        }

        private bool ValidatePort(Dictionary<string, string> settings)
        {
            var value = this.ParsePort(settings);

            if (value == null)
            {
                return true;
            }

            int port;
            // Values that do not parse are rejected, and so are "0" and "65536"; 1 to 65535 pass.
            return int.TryParse(value, out port) && port > 0 && port < 65536;
        }

        private bool ValidateRdpClient(Dictionary<string, string> settings)
        {
            var value = this.ParseRdpClient(settings);

            if (value == null)
            {
                return true;
            }

            // Requires the rdp protocol and a client of freerdp or rdesktop, in any case.
            return GetProtocol(settings) == "rdp" && Regex.IsMatch(value, "^(freerdp|rdesktop)$", RegexOptions.IgnoreCase);
        }

        private bool ValidateServer(Dictionary<string, string> settings, IEntityRepository repository)
        {
            var value = this.ParseServer(settings);
            if (value == null)
            {
                return false;
            }

            // For a hex identifier, the eight digits are split into the first four and the last
            // four, and each part is passed to DosNccFieldParser.ConvertToInteger. The identifier
            // is accepted only if the repository finds a network node for that pair.
            var hexMatch = this.hexNumberRegex.Match(value);
            if (hexMatch.Success)
            {
                var hexNumber = hexMatch.Groups[1].Value;
                var socket = DosNccFieldParser.ConvertToInteger(hexNumber, 0, 4);
                var node = DosNccFieldParser.ConvertToInteger(hexNumber, 4, 4);

                return repository.GetNetworkNodeByInnerNetworkId(socket, node) != null;
            }

            // Non-hex values pass if they are a valid IP address or, failing that, a valid DNS
            // name.
            if (IpAddressValidator.Validate(value))
            {
                return true;
            }

            return DnsNameValidator.Validate(value);
        }

        private bool ValidateUnknownKeys(Dictionary<string, string> settings)
        {
            // An empty dictionary passes here, and ValidateServer then rejects it for lacking a
            // protocol key.
            return settings.Keys.All(x => this.knownKeys.Contains(x));
        }

        private bool ValidateUsbClasses(Dictionary<string, string> settings)
        {
            // Each class must be exactly two hex digits, as in "08,0e". An absent key gives an
            // empty list, which passes with a count of 0.
            var regex = new Regex("^([0-9a-f]{2})$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            var usbClasses = ParseUsbClasses(settings);

            return usbClasses.All(x => regex.IsMatch(x)) && usbClasses.Count <= MaxUsbClasses;
        }

        private bool ValidateUsbDevices(Dictionary<string, string> settings)
        {
            // Each device must be four hex digits, a colon and four hex digits, as in "1234:abcd".
            // At most MaxUsbDevices entries are allowed.
            var regex = new Regex("^([0-9a-f]{4}:[0-9a-f]{4})$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            var usbDevices = this.ParseUsbDevices(settings);

            return usbDevices.All(x => regex.IsMatch(x)) && usbDevices.Count <= MaxUsbDevices;
        }

        private bool ValidateWindowGeometry(Dictionary<string, string> settings)
        {
            var value = this.ParseWindowGeometry(settings);
            if (value == null)
            {
                return true;
            }

            // Pixel form: "1024x768" passes, while "80x600" fails the width minimum. Lowercase x
            // is always accepted, and IgnoreCase also lets "1024X768" through.
            var match = Regex.Match(value, "^([0-9]+)x([0-9]+)$", RegexOptions.IgnoreCase);
            if (match.Success)
            {
                return Convert.ToInt32(match.Groups[1].Value) >= MinimalWidthResolution &&
                       Convert.ToInt32(match.Groups[2].Value) >= MinimalHeightResolution;
            }

            // Percent form: the regex allows 1 to 100 with no leading zero, and MinimalPercent
            // raises the floor. "50%" and "100%" pass; "5%", "050%" and "101%" fail.
            match = Regex.Match(value, "^([1-9]|[1-9][0-9]|100)%$", RegexOptions.IgnoreCase);
            return match.Success && int.Parse(match.Groups[1].Value) >= MinimalPercent;
        }
    }
}
