/*
 * Maps applied task numbers to their registration properties and to warnings shown before a role
 * is removed. Both tables are static dictionaries filled once by the static constructor and only
 * read afterwards. Each registration entry holds a view model type, a boolean flag and, for the
 * DNS and WINS server tasks, a list of DomainModel values.
 * GetAppliedTaskRegistrationAdditionalProperties returns the default value for an unmapped task.
 * GetAppliedTaskRemovalWarning returns string.Empty when a task has no warning.
 */
namespace Lantevan.WinNcc.UICommon.Extensions
{
    using System.Collections.Generic;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.UICommon.Models;
    using Lantevan.WinNcc.UICommon.ViewModels;
    using Lantevan.WinNcc.UICommon.ViewModels.ApplicationTaskViewModels.AppliedTaskRegistration;
    using Properties;

    /// <summary>
    /// Расширение для <see cref="AppliedTaskNumber"/>
    /// </summary>
    internal static class AppliedTaskNumberExtension
    {
        /// <summary>
        /// Keyed by task number and written only in the static constructor. Values are set with the
        /// indexer, so writing a key a second time replaces the earlier value.
        /// </summary>
        private static readonly Dictionary<AppliedTaskNumber, AppliedTaskRegistrationAdditionalProperties>
            additionalProperties =
            new Dictionary<AppliedTaskNumber, AppliedTaskRegistrationAdditionalProperties>();

        /// <summary>
        /// Holds warnings for only two tasks, ServerDNS and ServerWINS; every other task has no
        /// entry here.
        /// </summary>
        private static readonly Dictionary<AppliedTaskNumber, string>
            removalWarnings =
            new Dictionary<AppliedTaskNumber, string>();

        /// <summary>
        /// The runtime runs this once, before either extension method first touches the tables.
        /// Entries are assigned with the indexer rather than Add, so a duplicate key is overwritten
        /// instead of throwing ArgumentException.
        /// </summary>
        static AppliedTaskNumberExtension()
        {
            #region Internal
            // VipNetTerminal is the only entry that passes true as the boolean argument; every
            // other entry passes false.
            additionalProperties[AppliedTaskNumber.VipNetTerminal] = new AppliedTaskRegistrationAdditionalProperties(typeof(TerminalSettingsViewModel), true);

            additionalProperties[AppliedTaskNumber.IPLir] = new AppliedTaskRegistrationAdditionalProperties(typeof(VpnCoorinatorAppliedTaskRegistrationViewModel), false);

            additionalProperties[AppliedTaskNumber.Communication] = new AppliedTaskRegistrationAdditionalProperties(typeof(CommunicationAppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.RC] = new AppliedTaskRegistrationAdditionalProperties(typeof(RcAppliedTaskRegistrationViewModel), false);

            additionalProperties[AppliedTaskNumber.StateWatcher] = new AppliedTaskRegistrationAdditionalProperties(typeof(StateWatcherAppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.WebGate] = new AppliedTaskRegistrationAdditionalProperties(typeof(WebGateAppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.PolicyManager] = new AppliedTaskRegistrationAdditionalProperties(typeof(PolicyManagerAppliedTaskRegistrationViewModel), false);

            // These three control tasks reuse the StateWatcher registration view model type rather
            // than having their own.
            additionalProperties[AppliedTaskNumber.ComponentRightControl] = new AppliedTaskRegistrationAdditionalProperties(typeof(StateWatcherAppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.DhcpAndDnsSettingsControl] = new AppliedTaskRegistrationAdditionalProperties(typeof(StateWatcherAppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.NetworkSettingsControl] = new AppliedTaskRegistrationAdditionalProperties(typeof(StateWatcherAppliedTaskRegistrationViewModel), false);

            additionalProperties[AppliedTaskNumber.VipNetCluster] = new AppliedTaskRegistrationAdditionalProperties(
                typeof(VipNetClusterAppliedTaskRegistrationViewModel), false);

            // Only ServerDNS and ServerWINS pass DomainModel values. DNS lists Coordinator and
            // Workstation, while WINS lists only Coordinator.
            additionalProperties[AppliedTaskNumber.ServerDNS] =
                new AppliedTaskRegistrationAdditionalProperties(typeof(ServerDnsAndWinsAppliedTaskRegistrationViewModel),
                    false, DomainModel.Coordinator,
                    DomainModel.Workstation);
            additionalProperties[AppliedTaskNumber.ServerWINS] = new AppliedTaskRegistrationAdditionalProperties(typeof(ServerDnsAndWinsAppliedTaskRegistrationViewModel), false, DomainModel.Coordinator);
            // Communication was already set with the same view model type and flag, so this second
            // assignment leaves the stored value unchanged in effect.
            additionalProperties[AppliedTaskNumber.Communication] = new AppliedTaskRegistrationAdditionalProperties(typeof(CommunicationAppliedTaskRegistrationViewModel), false);
            // From here to the end of the region, every task shares
            // HwAppliedTaskRegistrationViewModel with the flag false. Adding a task of this kind
            // means adding another line of this form.
            additionalProperties[AppliedTaskNumber.VipNetCard] = new AppliedTaskRegistrationAdditionalProperties(typeof(HwAppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.VipNetCardDns] = new AppliedTaskRegistrationAdditionalProperties(typeof(HwAppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.VipNetCardChangeGateway] = new AppliedTaskRegistrationAdditionalProperties(typeof(HwAppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.VipNetCardOpenServices] = new AppliedTaskRegistrationAdditionalProperties(typeof(HwAppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.VipNetCardResetFromTask] = new AppliedTaskRegistrationAdditionalProperties(typeof(HwAppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.VipNetCardRestart] = new AppliedTaskRegistrationAdditionalProperties(typeof(HwAppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.VipNetCardUpdate] = new AppliedTaskRegistrationAdditionalProperties(typeof(HwAppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.Address] = new AppliedTaskRegistrationAdditionalProperties(typeof(HwAppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.SetIgatePersonality] = new AppliedTaskRegistrationAdditionalProperties(typeof(HwAppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.Openload] = new AppliedTaskRegistrationAdditionalProperties(typeof(HwAppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.UnOpenload] = new AppliedTaskRegistrationAdditionalProperties(typeof(HwAppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.SetAccessServer] = new AppliedTaskRegistrationAdditionalProperties(typeof(HwAppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.DisableAccessServer] = new AppliedTaskRegistrationAdditionalProperties(typeof(HwAppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.SetForwardSettings] = new AppliedTaskRegistrationAdditionalProperties(typeof(HwAppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.SetFirewallRules] = new AppliedTaskRegistrationAdditionalProperties(typeof(HwAppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.StopServices] = new AppliedTaskRegistrationAdditionalProperties(typeof(HwAppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.StartServices] = new AppliedTaskRegistrationAdditionalProperties(typeof(HwAppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.OpenRoutes] = new AppliedTaskRegistrationAdditionalProperties(typeof(HwAppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.WaitCheckServicesEnabled] = new AppliedTaskRegistrationAdditionalProperties(typeof(HwAppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.IpSecFirewall] = new AppliedTaskRegistrationAdditionalProperties(typeof(HwAppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.IgateCompletioncordinator] = new AppliedTaskRegistrationAdditionalProperties(typeof(HwAppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.EnableAppRules] = new AppliedTaskRegistrationAdditionalProperties(typeof(HwAppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.RemoveFirewallRules] = new AppliedTaskRegistrationAdditionalProperties(typeof(HwAppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.ColdStart] = new AppliedTaskRegistrationAdditionalProperties(typeof(HwAppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.OpenNetworksFromApplication] = new AppliedTaskRegistrationAdditionalProperties(typeof(HwAppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.TurnOffAndTurnOnBridge] = new AppliedTaskRegistrationAdditionalProperties(typeof(HwAppliedTaskRegistrationViewModel), false);

            #endregion

            #region Gate

            // Of the Gate tasks, only the two IPSec tasks have dedicated view models; firewall and
            // routing fall back to the shared Hw view model.
            additionalProperties[AppliedTaskNumber.IPSecGatewayConnection] = new AppliedTaskRegistrationAdditionalProperties(typeof(IPSecGatewayConnectionAppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.IPSecClientToSite] = new AppliedTaskRegistrationAdditionalProperties(typeof(IPSecClientToSiteAppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.GateFirewall] = new AppliedTaskRegistrationAdditionalProperties(typeof(HwAppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.GateRouting] = new AppliedTaskRegistrationAdditionalProperties(typeof(HwAppliedTaskRegistrationViewModel), false);

            #endregion

            #region IG 1.0

            // All eight IG 1.0 compliance and control tasks share the Ig10 registration view model
            // type.
            additionalProperties[AppliedTaskNumber.Ig10TrafficCompliance] = new AppliedTaskRegistrationAdditionalProperties(typeof(Ig10AppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.Ig10TrafficGuardCompliance] = new AppliedTaskRegistrationAdditionalProperties(typeof(Ig10AppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.SystemStateCompliance] = new AppliedTaskRegistrationAdditionalProperties(typeof(Ig10AppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.StatewatcherCompliance] = new AppliedTaskRegistrationAdditionalProperties(typeof(Ig10AppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.Ig10TrafficControl] = new AppliedTaskRegistrationAdditionalProperties(typeof(Ig10AppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.Ig10TrafficGuardControl] = new AppliedTaskRegistrationAdditionalProperties(typeof(Ig10AppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.SystemStateControl] = new AppliedTaskRegistrationAdditionalProperties(typeof(Ig10AppliedTaskRegistrationViewModel), false);
            additionalProperties[AppliedTaskNumber.StatewatcherControl] = new AppliedTaskRegistrationAdditionalProperties(typeof(Ig10AppliedTaskRegistrationViewModel), false);

            #endregion IG 1.0

            // Warning texts come from the localized Resources class, so the message follows the UI
            // culture.
            removalWarnings[AppliedTaskNumber.ServerDNS] = Resources.UnregisterDnsRoleLeadToDnsServerRemoval;
            removalWarnings[AppliedTaskNumber.ServerWINS] = Resources.UnregisterWinsRoleLeadToWinsServerRemoval;
        }

        /// <summary>
        /// Получить дополнительные свойства регистрации прикладного задания
        /// </summary>
        /// <param name="appliedTaskNumber">Номер прикладного задания</param>
        /// <returns>Дополнительные свойства регистрации прикладного задания</returns>
        public static AppliedTaskRegistrationAdditionalProperties GetAppliedTaskRegistrationAdditionalProperties(
            this AppliedTaskNumber appliedTaskNumber)
        {
            // For a task number with no entry, TryGetValue leaves this variable at its default
            // value, which is then returned. Callers must handle that result.
            AppliedTaskRegistrationAdditionalProperties appliedTaskRegistrationAdditionalProperties;

            // The bool result of TryGetValue is ignored; a missing entry shows up only as the
            // default value returned.
            additionalProperties.TryGetValue(appliedTaskNumber, out appliedTaskRegistrationAdditionalProperties);

            return appliedTaskRegistrationAdditionalProperties;
        }

        /// <summary>
        /// Получить предупреждение перед удалением роли.
        /// </summary>
        /// <param name="appliedTaskNumber">Номер прикладного задания</param>
        /// <returns>Предупреждение перед удалением роли. Пустая строка, если для задания не нужно показывать предупреждение</returns>
        public static string GetAppliedTaskRemovalWarning(this AppliedTaskNumber appliedTaskNumber)
        {
            // For example, VipNetTerminal has no warning and yields string.Empty, while ServerDNS
            // yields the DNS removal warning text.
            if (!removalWarnings.ContainsKey(appliedTaskNumber))
            {
                return string.Empty;
            }
            return removalWarnings[appliedTaskNumber];
        }
    }
}
