/*
 * Turns the terminal settings stored on a network node into text lines, one per server entry of
 * the node's TerminalWrapper. Both public overloads look up the settings of the terminal type,
 * parse their XML or fall back to a new wrapper, and pass the wrapper to GetRecords. GetRecords
 * builds each line by reflection over the properties marked with
 * TerminalDictionaryRecordAttribute. Lines are produced lazily as the caller enumerates them.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Terminal;
using Lantevan.WinNcc.Directories.DataFormation.IpLir;
using Lantevan.WinNcc.Directories.Properties;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Directories.DataFormation
{
    internal static class TerminalSettingsHelper
    {
        #region Public methods

        public static IEnumerable<string> GetIpLirRecordFieldsForTerminal(NetworkNodeData node)
        {
            TerminalWrapper wrapper = GetSettingsForNetworkNode(node);
            foreach (string record in GetRecords(wrapper))
            {
                yield return record;
            }
        }

        /// <summary>
        /// Because this is an iterator, the ArgumentException for a node outside the own network is
        /// raised only when enumeration begins, not at the call.
        /// </summary>
        public static IEnumerable<string> GetIpLirRecordFieldsForTerminal(NetworkNode node)
        {
            TerminalWrapper wrapper = GetSettingsForNetworkNode(node);
            foreach (string record in GetRecords(wrapper))
            {
                yield return record;
            }
        }

        /// <summary>
        /// Throws at once for nodes whose network is not the own network; if several config
        /// settings have the terminal type, the first one is used.
        /// </summary>
        public static TerminalWrapper GetSettingsForNetworkNode(NetworkNode networkNode)
        {
            if (!networkNode.Network.IsOwnNetwork)
            {
                throw new System.ArgumentException(Resources.StringNetworkNodeFromTrustedNetwork);
            }

            var terminalSetting =
                networkNode.ConfigSettings.FirstOrDefault(
                    i => i.ConfigSettingsType == ConfigSettingsType.ViPNetTerminal);

            if (terminalSetting != null)
            {
                return TerminalWrapper.CreateFromXml(terminalSetting.Settings);
            }
            else
            {
                return TerminalWrapper.CreateNewWrapper();
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Each line has the form T:protocol:address followed by space-separated name=value pairs,
        /// one for each marked property whose value is not null.
        /// </summary>
        private static IEnumerable<string> GetRecords(TerminalWrapper wrapper)
        {
            foreach (var settings in wrapper.ServerSettings)
            {
                var props = settings.GetType().GetProperties().
                            Where(prop => prop.GetCustomAttributes(typeof(TerminalDictionaryRecordAttribute), false).Any());

                // DefaultIfEmpty keeps Aggregate from throwing when an entry has no pairs; the
                // line then ends with a trailing space after the address.
                string result = props.Select(property =>
                                                 {
                                                     // The property passed the Where filter, so at least
                                                     // one attribute exists and First cannot fail; that
                                                     // first attribute supplies the parameter name.
                                                     var attribute = property.GetCustomAttributes(
                                                         typeof(TerminalDictionaryRecordAttribute), false).
                                                         OfType<TerminalDictionaryRecordAttribute>().
                                                         ToArray().
                                                         First();

                                                     object value = property.GetValue(settings, null);
                                                     // A null value yields an empty string, which the
                                                     // later Where drops, so the pair is left out instead
                                                     // of being written as "name=".
                                                     if (value == null)
                                                     {
                                                         return string.Empty;
                                                     }

                                                     string preparedValue = value.ToString();
                                                     // Перебираем атрибуты для проверки необходиомости подмены
                                                     foreach (TerminalDictionaryRecordAttribute item in
                                                         property.GetCustomAttributes(
                                                             typeof(TerminalDictionaryRecordAttribute), false).
                                                             OfType<TerminalDictionaryRecordAttribute>().
                                                             ToArray())
                                                     {
                                                         // The attributes are checked in turn against the
                                                         // current value, so a replacement made by one can be
                                                         // matched again by a later one; a blank
                                                         // PropertyValueToOverride never matches.
                                                         if (!string.IsNullOrWhiteSpace(item.PropertyValueToOverride) &&
                                                             item.PropertyValueToOverride == preparedValue)
                                                         {
                                                             preparedValue = item.PropertyValueToOverrideWith;
                                                         }
                                                     }

                                                     string parameterName = attribute.PropertyName;
                                                     // Percent signs are doubled before whitespace is
                                                     // encoded, otherwise the % inside each inserted %20
                                                     // would be doubled too; e.g. "my app 5%" becomes
                                                     // "my%20app%205%%".
                                                     string propertyValue =
                                                         System.Text.RegularExpressions.Regex.Replace(preparedValue,
                                                                                                      "%", "%%");
                                                     propertyValue =
                                                         System.Text.RegularExpressions.Regex.Replace(
                                                             propertyValue, @"\s", "%20");
                                                     return string.Format("{0}={1}", parameterName, propertyValue);
                                                 }).
                        Where(s => !string.IsNullOrEmpty(s)).DefaultIfEmpty(string.Empty).Aggregate((s, s1) => s + " " + s1);

                // Only the exact lowercase protocol "ica" is renamed; any other protocol text
                // passes through unchanged.
                string protocol = settings.Protocol == "ica" ? "citrix" : settings.Protocol;
                string address = settings.Address;
                string record = string.Format("T:{0}:{1} {2}", protocol, address, result);
                yield return record;
            }
        }

        /// <summary>
        /// Unlike the NetworkNode overload, this one has no own-network check and matches the
        /// settings by integer TypeId against the enum value.
        /// </summary>
        private static TerminalWrapper GetSettingsForNetworkNode(NetworkNodeData node)
        {
            var terminalSetting =
                node.TerminalSettings.FirstOrDefault(
                    i => i.TypeId == (int)ConfigSettingsType.ViPNetTerminal); 

            if (terminalSetting != null)
            {
                return TerminalWrapper.CreateFromXml(terminalSetting.Settings);
            }
            else
            {
                return TerminalWrapper.CreateNewWrapper();
            }
        }

        #endregion
    }
}
