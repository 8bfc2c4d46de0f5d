/*
 * Converts terminal-settings records into settings on workstations that have the VipNet terminal
 * task registered. A regex splits each record into a section prefix and its settings text. Records
 * are grouped by the lower-cased prefix, and each group goes to the handler registered under that
 * prefix. A coordinator node expands to its workstations, skipping any this instance has already
 * converted. Each string a handler returns is logged as a warning.
 */
#region

using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate.Extensions;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Workflow.Properties;

#endregion

namespace Lantevan.WinNcc.Workflow.IpLirConverter
{
    public sealed class IpLirTerminalSettingsConverter : IplirStringConverterBase
    {
        /// <summary>
        /// Only three prefixes match: "T:" at the start, ":P3G:" or ":webproxy:", and the rest of
        /// the line, at least one character, becomes the settings group. For example,
        /// ":WebProxy:host" gives section ":WebProxy:" and settings "host".
        /// </summary>
        private const string RegexPattern = @"^((?<section>T:)(?<settings>.+)|(?<section>:P3G:|:webproxy:)(?<settings>.+))$";

        /// <summary>
        /// Keys are lower-case to agree with the ToLowerInvariant grouping key, and a section with
        /// no entry here is ignored.
        /// </summary>
        private readonly Dictionary<string, IplirTermialSettingsHandlerBase> handlers =
            new Dictionary<string, IplirTermialSettingsHandlerBase>();


        /// <summary>
        /// Holds the ids of workstations converted by this instance and persists across calls. It
        /// is consulted only when a coordinator is expanded.
        /// </summary>
        private readonly HashSet<int> processedNodes = new HashSet<int>();

        private readonly Regex regex = new Regex(RegexPattern, RegexOptions.Compiled | RegexOptions.IgnoreCase);

        public IpLirTerminalSettingsConverter()
            : base(new List<string> { RegexPattern })
        {
            handlers.Add("t:", new ServerParametersTerminalSettingsHandler());
            handlers.Add(":p3g:", new IplirUsbModemTerminalSettingsHandler());
            handlers.Add(":webproxy:", new WebProxyTermialSettingsHandler());
        }

        protected override void ParseStringsProtected(
            IEnumerable<string> stringsToParse,
            NetworkNode node,
            IEntityRepository repository,
            bool mergingFlag
        )
        {
            // A line that does not match yields empty groups and falls under the key "", which has
            // no handler, so it is dropped. Because matching ignores case, "t:" and "T:" share one
            // group.
            var sections = stringsToParse.Select(x => regex.Match(x))
                                         .GroupBy(x => x.Groups["section"].Value.ToLowerInvariant(), x => x.Groups["settings"].Value)
                                         .ToDictionary(x => x.Key, x => x.ToList());

            var workstations = new List<Workstation>();
            // Any node whose real type is not Coordinator is cast directly to Workstation.
            if (node.GetRealType() == typeof(Coordinator))
            {
                workstations.AddRange(repository.GetWorkstationsOnCoordinator((Coordinator)node).Where(x => !processedNodes.Contains(x.Id)));
            }
            else
            {
                workstations.Add((Workstation)node);
            }

            foreach (var workstation in GetWorkstationsWithTerminalRole(workstations))
            {
                WinNccLogger.WriteDebug(string.Format("Конвертация настроек терминала для узла '{0}'", workstation.Name), "Converter");
                HandleWorkstationSettings(repository, sections, workstation);
                processedNodes.Add(workstation.Id);
            }
        }

        private IEnumerable<Workstation> GetWorkstationsWithTerminalRole(List<Workstation> workstations)
        {
            return workstations.Where(x => x.IsAppliedTaskRegistered(AppliedTaskNumber.VipNetTerminal));
        }
        
        private void HandleWorkstationSettings(IEntityRepository repository, Dictionary<string, List<string>> sections, Workstation workstation)
        {
            foreach (var key in sections.Keys)
            {
                // Empty groups are skipped, and each string the handler returns is reported as a
                // substring that failed to parse for this workstation.
                if (handlers.ContainsKey(key) && sections[key].Count > 0)
                {
                    WinNccLogger.WriteDebug(string.Format("Конвертация секции {0} настроек терминала для узла '{1}'", key, workstation.Name), "Converter");
                    handlers[key].Handle(sections[key], workstation, repository)
                                .ForEach(record =>
                                                    WriteMessage(workstation, ConverterOperationType.Parse, 
                                                    string.Format(Resources.FailedToParseSubstringForNodeWithId, record, workstation.Name, workstation.NetworkNumber, workstation.InnerNetworkIdentifier)));
                }
            }
        }

        private void WriteMessage(NetworkNode node, ConverterOperationType operationType, string message)
        {
            var nodeProxy = new ObjectEventProxy(node.Name, node.NetworkAddress, node.GetDomainModel());
            WriteMessage(MessageBuilder.CustomMessage(operationType, ConverterMessageType.Warning, message, nodeProxy));
        }
    }
}
