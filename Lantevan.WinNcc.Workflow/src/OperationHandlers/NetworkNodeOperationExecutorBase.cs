/*
 * Base for network node executors, giving helpers that apply operation data to a node. They set
 * default task registrations from server settings, IPLIR settings, tunnels, and MFTP and SMTP
 * addresses. A static constructor builds one IPLIR converter for each type that carries
 * IpLirRecordAttribute, and SetIpLirSettings runs every converter over the lines. Parsers report
 * problems through an event, which is forwarded to RaiseMessageGenerated. The handler throws
 * TemplateException when the instance field isTemplate is set, and that field is written only by
 * SetTunnels. Each helper leaves the node untouched when its key is absent from the operation
 * data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Exceptions;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Settings;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Workflow.IpLirConverter;
using Resources = Lantevan.WinNcc.Workflow.Properties.Resources;

namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    /// <summary>
    ///     Базовый класс обработчиков операций по сетевым узлам.
    /// </summary>
    public abstract class NetworkNodeOperationExecutorBase : OperationExecutorBase
    {
        /// <summary>
        /// Shared by all instances and filled once by the static constructor, in the order the
        /// types are returned by reflection.
        /// </summary>
        private static readonly IList<IplirStringConverterBase> Сonverters =
            new List<IplirStringConverterBase>();

        /// <summary>
        /// Written only in SetTunnels and read by the parser message handler, so it keeps its last
        /// value on this instance between calls.
        /// </summary>
        private bool isTemplate;

        static NetworkNodeOperationExecutorBase()
        {
            // Scans the assembly that defines IpLirRecordAttribute for every type marked with it;
            // attributes inherited from base types are not counted.
            foreach (var type in Assembly.GetAssembly(typeof (IpLirRecordAttribute)).GetTypes()
                .Where(type => type.GetCustomAttributes(typeof (IpLirRecordAttribute), false).Any()))
            {
                // The patterns of all attributes on the type go as the single constructor
                // argument; the Select is lazy, so they are produced when the converter enumerates
                // them.
                var converter =
                    (Activator.CreateInstance(type,
                        type.GetCustomAttributes(typeof (IpLirRecordAttribute), false)
                            .OfType<IpLirRecordAttribute>()
                            .Select(attr => attr.Pattern)) as IplirStringConverterBase);
                Сonverters.Add(converter);
            }
        }

        /// <summary>
        ///     Является ли выполняемая командой операция шаблонной.
        /// </summary>
        /// <param name="operation">Данные операции.</param>
        /// <returns>
        ///     True, если выполняемая командой операция шаблонной.
        /// </returns>
        protected bool IsTemplate(IOperation operation)
        {
            // ReSharper disable once SimplifyConditionalTernaryExpression
            return operation.OperationData.Contains("IsTemplate")
                ? (bool) operation.OperationData.Get("IsTemplate")
                : false;
        }

        /// <summary>
        ///     Регистрация выполняемых приложением задач для указанного узла сети НЦУ в соответствии с
        ///     глобальными настройками.
        /// </summary>
        /// <param name="repository">Репозиторий, необходимый для выполнения операции.</param>
        /// <param name="workstation">Сетевой узел.</param>
        /// <param name="operation">Данные операции.</param>
        protected void RegisterInDefaultRoles(IEntityRepository repository, Workstation workstation,
            IOperation operation)
        {          
            // ReSharper disable once PossibleInvalidOperationException
            RplStatisticsContext.RplOperations.RegistrationInRoles.StartTime = DateTimeOffset.UtcNow;

            // Receives the flag; when it is false, no registrations are created.
            bool registerInDefaults;
            // StartTime is recorded before this check, but EndTime is set only at the end, so a
            // skipped call leaves EndTime as it was.
            TryGetValueFromOperationData("RegisterInDefaultRoles", operation, out registerInDefaults);
            if (!registerInDefaults)
            {
                return;
            }
            
            // Registrations are created through a factory bound to this repository; this method
            // does not call Save.
            var registrationFactory = CreateRepositoryDependentObject<AppliedTaskRegistrationFactory>(repository);
            IDictionary<AppliedTaskNumber, Tuple<char?, char?>> tasks = LoadTasks(repository);
            // The dictionary is empty when no task in the settings is enabled, and that case is
            // rejected as an error.
            if (!tasks.Any())
            {
                throw new RplRequestException(Resources.ListOfTasksCannotBeEmpty);
            }

            // Each enabled task code is mapped to its default applied task and registered with its
            // role and extra symbol from the settings.
            foreach (var task in tasks)
            {
                AppliedTask entity = repository.GetDefaultAppliedTaskByCode(task.Key);
                registrationFactory.Create(workstation, entity, task.Value.Item1, task.Value.Item2);
            }
            RplStatisticsContext.RplOperations.RegistrationInRoles.EndTime = DateTimeOffset.UtcNow;
        }

        /// <summary>
        ///     Установка ipLir-настроек для указанного сетевог узла сети НЦУ.
        /// </summary>
        /// <param name="networkNode">Сетевой узел сети НЦУ.</param>
        /// <param name="operation">Данные выполняемой операции.</param>
        /// <param name="repository">Репозиторий, необходимый для выполнения операции.</param>
        protected void SetIpLirSettings(NetworkNode networkNode, IOperation operation, IEntityRepository repository)
        {
            // A missing key changes nothing, but a present empty list still clears the existing
            // settings below.
            if (!operation.OperationData.Contains("IPLIR"))
            {
                return;
            }

            // Clearing runs and is saved before the new lines are read, so the node ends up with
            // only the settings parsed now.
            ClearIpLirSettings(networkNode, repository);
            var ipLSettings = GetValueFromOperationData<IList<string>>("IPLIR", operation);
            if (!ipLSettings.Any())
            {
                return;
            }

            // Every converter receives the full list with the merging flag set to true, since the
            // old settings were just cleared.
            foreach (var converter in Сonverters)
            {
                ProccessIpLirLines(networkNode, repository, converter, ipLSettings, true);
            }
        }

        /// <summary>
        ///     Установка mftp-адресов для указанного сетевого узла сети НЦУ.
        /// </summary>
        /// <param name="networkNode">Сетевой узел сети НЦУ.</param>
        /// <param name="operation">Данные выполняемой операции.</param>
        protected void SetMftpAddresses(NetworkNode networkNode, IOperation operation)
        {
            // A null or empty value removes the MFTP address; any other value replaces it.
            if (operation.OperationData.Contains("MftpAddress"))
            {
                string mftp = GetValueFromOperationData<string>("MftpAddress", operation);
                if (string.IsNullOrEmpty(mftp))
                {
                    networkNode.DeleteMftpAddress();
                }
                else
                {
                    networkNode.UseMftpAddress(mftp);
                }
            }
        }

        /// <summary>
        ///     Установка smtp-адреса для указанного сетевого узла сети НЦУ.
        /// </summary>
        /// <param name="networkNode">Сетевой узел сети НЦУ.</param>
        /// <param name="operation">Данные выполняемой операции.</param>
        protected void SetSmtpAddress(NetworkNode networkNode, IOperation operation)
        {
            if (!operation.OperationData.Contains("SmtpAddress")) return;
            // UseSmtp follows the address: an empty or null value both stores that value and turns
            // SMTP off.
            networkNode.SmtpAddress = GetValueFromOperationData<string>("SmtpAddress", operation);
            networkNode.UseSmtp = !string.IsNullOrEmpty(networkNode.SmtpAddress);
        }

        /// <summary>
        ///     Установка туннелей для указанного сетевого узла сети НЦУ.
        /// </summary>
        /// <param name="networkNode">Сетевой узел сети НЦУ.</param>
        /// <param name="operation">Данные выполняемой операции.</param>
        /// <param name="repository">Репозиторий, необходимый для выполнения операции.</param>
        protected void SetTunnels(NetworkNode networkNode, IOperation operation, IEntityRepository repository)
        {
            // Returning here also leaves isTemplate unchanged from any earlier call.
            if (!operation.OperationData.Contains(OperationProperties.Tunnels))
            {
                return;
            }
            isTemplate = IsTemplate(operation);

            // ReSharper disable once PossibleInvalidOperationException
            bool mergingFlag = operation.OperationData.Contains("MergingFlag")
                ? (bool) operation.OperationData.Get("MergingFlag")
                : false;
            // Without the flag, or when it is false, existing tunnel ranges are cleared and
            // replaced; when true, the parsed lines are merged into them.
            if (!mergingFlag)
            {
                ClearTunnelIpRanges(networkNode, repository);
            }

            var tunnelsLines = GetValueFromOperationData<IList<string>>(OperationProperties.Tunnels, operation);
            if (!tunnelsLines.Any())
            {
                return;
            }

            // A fresh converter is built on each call, accepting only lines that begin with "s:"
            // or "S:" followed by at least one character.
            var parser = new IpLirCommonPropertiesConverter(new[] {"^[sS]:.+"});
            ProccessIpLirLines(networkNode, repository, parser, tunnelsLines, mergingFlag);
        }

        /// <summary>
        /// Nodes that do not allow tunnels are left untouched.
        /// </summary>
        private static void ClearTunnelIpRanges(NetworkNode networkNode, IEntityRepository repository)
        {
            if (!networkNode.AllowTunnels())
            {
                return;
            }
            networkNode.SetTunnelIPRanges(Enumerable.Empty<TunnelIPRange>(), repository);
        }

        /// <summary>
        /// Empties the own IP addresses, DNS names and tunnel ranges, and resets firewall defaults
        /// only for nodes outside the own network, then saves.
        /// </summary>
        private void ClearIpLirSettings(NetworkNode networkNode, IEntityRepository repository)
        {
            networkNode.SetIpAddresses(Enumerable.Empty<OwnIPAddress>(), repository);
            networkNode.SetDnsNames(Enumerable.Empty<DnsName>(), repository);
            if (!networkNode.Network.IsOwnNetwork)
            {
                networkNode.SetDefaultFirewallSettings(repository, true);
            }
            ClearTunnelIpRanges(networkNode, repository);
            repository.Save();
        }

        /// <summary>
        ///     Загружает задачи из настроек
        /// </summary>
        /// <param name="repository">
        ///     Репозиторий, необходимый для выполнения операции.
        /// </param>
        /// <returns>
        ///     Словарь, ключ - код задачи,
        ///     значение:
        ///     <see cref="Tuple{T1,T2}" />
        ///     , элемент 1 - Функциональная роль задачи,
        ///     элемент 2 - Дополнительная функция задачи
        ///     .
        /// </returns>
        private IDictionary<AppliedTaskNumber, Tuple<char?, char?>> LoadTasks(IEntityRepository repository)
        {          
            // The settings section is read through a settings manager built on the same
            // repository.
            var manager = new ServerSettingsManager(repository);
            var taskSettings = manager.LoadSettings(SettingsType.AppliedTasks) as AppliedTasksSettingsSection;

            // Only enabled entries are kept; ToDictionary throws if two enabled entries share a
            // task code.
            return
                taskSettings.WorkstationTaskSettings
                    .Where(element => element.IsEnabled)
                    .ToDictionary(
                        element => element.TaskCode,
                        element => new Tuple<char?, char?>(element.Value, element.SpecialSymbol));
        }

        /// <summary>
        /// Throwing here, inside the parser's event, aborts the parse for template operations after
        /// the message has already been raised.
        /// </summary>
        private void OnParserMessageGenerated(object sender, MessageEventArgs messageEventArgs)
        {
            RaiseMessageGenerated(messageEventArgs.Message);
            if (isTemplate)
            {
                throw new TemplateException(messageEventArgs.Message);
            }
        }

        private void ProccessIpLirLines(NetworkNode networkNode, IEntityRepository repository,
            IplirStringConverterBase parser, IList<string> tunnelsLines, bool mergingFlag)
        {
            try
            {
                // The handler is attached per call and removed in finally, because the converters
                // are static and shared by all executors; without it, handlers would pile up and
                // fire for other calls.
                parser.ConvertorErrorMessageGenerated += OnParserMessageGenerated;
                parser.Parse(tunnelsLines, networkNode, repository, mergingFlag);
            }
            finally
            {
                parser.ConvertorErrorMessageGenerated -= OnParserMessageGenerated;
            }
        }
    }
}
