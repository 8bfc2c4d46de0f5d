using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Workflow.Properties;

namespace Lantevan.WinNcc.Workflow.IpLirConverter
{
    /// <summary>
    /// Базовый класс разборщиков подпроса для рабочих станций и координаторов.
    /// </summary>
    public abstract class IplirWorkstationBase : IplirStringConverterBase
    {
        /// <summary>
        /// Создаёт разборщик с указанными шаблонами записей.
        /// </summary>
        /// <param name="patterns">Шаблоны записей.</param>
        public IplirWorkstationBase(IEnumerable<string> patterns)
            : base(patterns)
        {
        }

        /// <summary>
        /// Возвращает тип конфигурации для записи ip.lir'а.
        /// </summary>
        /// <param name="matchResult">Результат сопоставления записи с регулярным выражением.</param>
        /// <returns>Тип конфигурации для записи ip.lir'а.</returns>
        protected ConfigurationType GetConfigurationType(Match matchResult)
        {
            // A record without a K prefix gives an empty group and therefore Normal configuration;
            // "K0:" means Default and "K1:" means Ram, compared case-insensitively.
            var kGroupValue = matchResult.Groups["Kgroup"].Value;
            if (kGroupValue.Equals("K0:", StringComparison.OrdinalIgnoreCase))
            {
                return ConfigurationType.K0;
            }

            if (kGroupValue.Equals("K1:", StringComparison.OrdinalIgnoreCase))
            {
                return ConfigurationType.K1;
            }

            return ConfigurationType.Any;
        }

        /// <summary>
        /// Применяет настроки в ip.lir.
        /// </summary>
        /// <param name="stringsToParse">Разбираемый список записей.</param>
        /// <param name="node">Для кого можно настроить записи.</param>
        /// <param name="repository">Репозиторий.</param>
        /// <param name="mergingFlag">Объединить записи в ситиуации конфликта.</param>
        protected override void ParseStringsProtected(
            IEnumerable<string> stringsToParse, NetworkNode node, IEntityRepository repository, bool mergingFlag)
        {
            var proxy = new ObjectEventProxy(node.Name, node.NetworkAddress, DomainModel.NetworkNode |
                                                                             DomainModel.NetworkNode);
            // Only workstations receive firewall settings; for any other node type nothing is
            // parsed and no message is written.
            if (!(node is Workstation)) return;

            var results = new List<Match>();

            // Every pattern is tried on every record, so a record matching several patterns
            // contributes several matches, and results are ordered by pattern first, then by
            // record.
            foreach (var pattern in Patterns)
            {
                // The regex is rebuilt and compiled on each call and for each pattern; IgnoreCase
                // applies to every pattern.
                var regex = new Regex(pattern, RegexOptions.Compiled | RegexOptions.IgnoreCase);

                var localResults = stringsToParse
                    .Select(record => regex.Match(record))
                    .Where(matchResult => matchResult.Success);

                results.AddRange(localResults);
            }

            // SetSettings runs only when at least one record matched, so a node without matching
            // records keeps its firewall settings and gets a warning instead.
            if (results.Count > 0)
            {
                this.SetSettings(results, (Workstation)node, repository);
                repository.Save();

                WriteMessage(MessageBuilder.SuccessMessage(
                                ConverterOperationType.Set,
                                ConverterObjectType.NetworkNode, MessageBuilder.Quote(node.Name),
                                ConverterObjectType.FirewallSettings, null, proxy));
            }
            else
            {
                var message = string.Format(Resources.ForNetworkNodeDoesNotMatchAnyRecordSuccessfullyDisassembled, node.Name);

                WriteMessage(MessageBuilder.CustomMessage(
                                ConverterOperationType.Set,
                                ConverterMessageType.Warning, message));
            }
        }

        /// <summary>
        /// Конвертирует записи <paramref name="matchResults"/> в настройки брандмауэра и записывает их 
        /// в узел <paramref name="workstation"/>.
        /// </summary>
        /// <param name="matchResults">Конвертируемые записи.</param>
        /// <param name="workstation">Куда записываются настройки.</param>
        /// <param name="repository">Репозиторий.</param>
        protected abstract void SetSettings(
            List<Match> matchResults, Workstation workstation, IEntityRepository repository);
    }
}
