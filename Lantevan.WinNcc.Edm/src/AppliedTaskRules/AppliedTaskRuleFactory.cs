/*
 * Maps each AppliedTaskNumber code to one AppliedTaskRule object and hands that object out on
 * request. The static constructor fills a private AppliedTaskRuleMapping once, calling
 * AddMapping<T> for each rule class with the codes that class governs. AddMapping builds one T per
 * code by reflection, passing the code to T's constructor. GetRule then only reads that
 * dictionary, so every call for the same code returns the same instance. A code listed twice makes
 * the static constructor throw, and a code listed nowhere makes GetRule throw.
 */
using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Edm.AppliedTaskRules
{
    public static class AppliedTaskRuleFactory
    {
        /// <summary>
        /// C# runs this once, before the first GetRule call; if any AddMapping here throws, the
        /// runtime wraps it in a TypeInitializationException and every later use of the class fails
        /// the same way.
        /// </summary>
        static AppliedTaskRuleFactory()
        {
            // Must be assigned before the AddMapping calls below; the order of those calls does
            // not change lookup results, since each code may appear in only one of them.
            mapping = new AppliedTaskRuleMapping();
            // Each call registers one rule class for its codes; a new AppliedTaskNumber value has
            // to be added to exactly one of these lists, or GetRule throws for it.
            mapping.AddMapping<WorkstationAppliedTaskRule>
            (
                AppliedTaskNumber.KCAStation,
                AppliedTaskNumber.KCAKC1,
                AppliedTaskNumber.NccIPSec,
                AppliedTaskNumber.NCC5Station,
                AppliedTaskNumber.NccEndpointSecurityMonitor,
                AppliedTaskNumber.WindowsFirewallNcc,
                AppliedTaskNumber.VipNetPKTransport,
                AppliedTaskNumber.ErsdClient,
                AppliedTaskNumber.OsFirewallClient,
                AppliedTaskNumber.ComputerIp
            );
            mapping.AddMapping<NoneNodeTypeAppliedTaskRule>
            (
                AppliedTaskNumber.NccAriadna,
                AppliedTaskNumber.FWServer,
                AppliedTaskNumber.WaysServer,
                AppliedTaskNumber.Ethernet,
                AppliedTaskNumber.InRing,
                AppliedTaskNumber.VipnetDsNcc,
                AppliedTaskNumber.Dial,
                AppliedTaskNumber.EecFilter,
                AppliedTaskNumber.SwitchingCenter,
                AppliedTaskNumber.VipnetIp,
                AppliedTaskNumber.DCC,
                AppliedTaskNumber.VipNetPKTransportClient,
                AppliedTaskNumber.VipNetPkPacketManager,
                AppliedTaskNumber.BuhSuv,
                AppliedTaskNumber.PolicyRegistrator,
                AppliedTaskNumber.BillingServer,
                AppliedTaskNumber.NccNotification,
                AppliedTaskNumber.NccMonitorPC,
                AppliedTaskNumber.NccConserverPushNotification,
                AppliedTaskNumber.Office,
                AppliedTaskNumber.GeoMapClient,
                AppliedTaskNumber.KlipsClient,
                AppliedTaskNumber.VipnetFUIClient,
                AppliedTaskNumber.VipnetVISService,
                AppliedTaskNumber.StatisticsServer,
                AppliedTaskNumber.VipnetServerBilling
            );
            mapping.AddMapping<WorkstationAndCoordinatorAppliedTaskRule>
            (
                AppliedTaskNumber.Cluster,
                AppliedTaskNumber.Cluster3000,
                AppliedTaskNumber.VipnetPolicyManagementSubsystem,
                AppliedTaskNumber.Alerts,
                AppliedTaskNumber.VipnetFailoverSecondSus,
                AppliedTaskNumber.Asafcms
            );
            mapping.AddMapping<CoordinatorAppliedTaskRule>
            (
                AppliedTaskNumber.MFTUZ,
                AppliedTaskNumber.KlipsMFTUZServer
            );
            mapping.AddMapping<CoordinatorAllSufficientAppliedTaskRule>
            (
                AppliedTaskNumber.NccMonitoring,
                AppliedTaskNumber.SwitchChainPorts,
                AppliedTaskNumber.NccStatisticDetailsModule,
                AppliedTaskNumber.KCAKC2,
                AppliedTaskNumber.VipnetHostsList,
                AppliedTaskNumber.PPPoEServer,
                AppliedTaskNumber.ARM,
                AppliedTaskNumber.KCAKCServerODBCArchive,
                AppliedTaskNumber.KCAKSServer,
                AppliedTaskNumber.ChannelPortGateway,
                AppliedTaskNumber.ChannelPortServer,
                AppliedTaskNumber.ReportsModule,
                AppliedTaskNumber.FWClient,
                AppliedTaskNumber.NccWatch5,
                AppliedTaskNumber.NccWatchSecurity,
                AppliedTaskNumber.IPSecServerNcc,
                AppliedTaskNumber.Vipnet,
                AppliedTaskNumber.VipnetRounteServer,
                AppliedTaskNumber.DoItNow,
                AppliedTaskNumber.WindowsFirewallNccServer,
                AppliedTaskNumber.VipNetS2SMonitoring,
                AppliedTaskNumber.VipnetLinux,
                AppliedTaskNumber.NMCServer,
                AppliedTaskNumber.IONService,
                AppliedTaskNumber.NetMonitorClient,
                AppliedTaskNumber.TELImage,
                AppliedTaskNumber.OutRingTEL,
                AppliedTaskNumber.OutRing3000,
                AppliedTaskNumber.VipnetTlsGateway,
                AppliedTaskNumber.VipNetTLSGateway1000R,
                AppliedTaskNumber.VipNetTLSGateway3000,
                AppliedTaskNumber.VipNetSTLSGateway1000R,
                AppliedTaskNumber.VipNetSTLSGateway3000,
                AppliedTaskNumber.VipnetSDP,
                AppliedTaskNumber.ClientDiagnostic,
                AppliedTaskNumber.VipnetDenyCombineAlarm,
                AppliedTaskNumber.VipnetAllowCombineAlarm,
                AppliedTaskNumber.NccAssist,
                AppliedTaskNumber.VipnetServerOPC,
                AppliedTaskNumber.NccKvs,
                AppliedTaskNumber.NccKvsServer,
                AppliedTaskNumber.VipnetSafeNho,
                AppliedTaskNumber.VipnetSecret,
                AppliedTaskNumber.VipnetSTLSCC100R
            );
            mapping.AddMapping<WorkstationAllSufficientAppliedTaskRule>
            (
                AppliedTaskNumber.KlipsClientCoordinator,
                AppliedTaskNumber.WaysClientCoordinator,
                AppliedTaskNumber.PolicyManagerClientCoordinator,
                AppliedTaskNumber.VipNetPKTransportCoordinator,
                AppliedTaskNumber.VipNetPkPacketManagerClientCoordinator
            );
            mapping.AddMapping<VipnetFailoverAppliedTaskRule>
            (
                AppliedTaskNumber.ViPNetFailover
            );
            mapping.AddMapping<CommunicationAppliedTaskRule>
            (
                AppliedTaskNumber.Communication
            );
            mapping.AddMapping<ServerWinsAppliedTaskRule>
            (
                AppliedTaskNumber.ServerWINS
            );
            mapping.AddMapping<ServerDnsAppliedTaskRule>
            (
                AppliedTaskNumber.ServerDNS
            );
            mapping.AddMapping<MonitoringAgentAppliedTaskRule>
            (
                AppliedTaskNumber.MonitoringAgent
            );
            mapping.AddMapping<VipnetClusterAppliedTaskRule>
            (
                AppliedTaskNumber.VipNetCluster
            );
            mapping.AddMapping<NccAppliedTaskRule>
            (
                AppliedTaskNumber.Ncc
            );
            mapping.AddMapping<PublisherServiceAppliedTaskRule>
            (
                AppliedTaskNumber.PublisherService
            );
            mapping.AddMapping<PolicyManagerAppliedTaskRule>
            (
                AppliedTaskNumber.PolicyManager
            );
            mapping.AddMapping<VipnetFailover100AppliedTaskRule>
            (
                AppliedTaskNumber.ViPNetFailover100
            );
            mapping.AddMapping<VipnetFailover1000AppliedTaskRule>
            (
                AppliedTaskNumber.ViPNetFailover1000
            );
            mapping.AddMapping<VipnetFailover2000AppliedTaskRule>
            (
                AppliedTaskNumber.ViPNetFailover2000
            );
            mapping.AddMapping<CommunicatorAppliedTaskRule>
            (
                AppliedTaskNumber.Communicator
            );
            mapping.AddMapping<ConServerAppliedTaskRule>
            (
                AppliedTaskNumber.ConServer
            );
            mapping.AddMapping<СutomerPushNotificationServerAppliedTaskRule>
            (
                AppliedTaskNumber.NccConserverPushNotificationServer
            );
            mapping.AddMapping<VipnetFailover500AppliedTaskRule>
            (
                AppliedTaskNumber.ViPNetFailover500
            );
            mapping.AddMapping<ClientForLinuxAppliedTaskRule>
            (
                AppliedTaskNumber.ClientForLinux
            );
            // Two codes share one class here, but each still gets its own IPSecAppliedTaskRule
            // instance, built with its own code.
            mapping.AddMapping<IPSecAppliedTaskRule>
            (
                AppliedTaskNumber.NccPolicy,
                AppliedTaskNumber.IPSecConfig
            );
            mapping.AddMapping<EndpointAllSufficientAppliedTaskRule>
            (
                AppliedTaskNumber.NccEndpointStation,
                AppliedTaskNumber.NccEndpointSession,
                AppliedTaskNumber.NccEndpointUser,
                AppliedTaskNumber.NccEndpointAuth,
                AppliedTaskNumber.NccEndpointLogFileCollecting
            );
        }

        /// <summary>
        /// Returns the same object on every call for a given code, not a fresh one, and throws
        /// ArgumentException for any code that no AddMapping call listed.
        /// </summary>
        public static AppliedTaskRule GetRule(AppliedTaskNumber code)
        {
            return mapping.GetRuleForCode(code);
        }

        /// <summary>
        /// Assigned only in the static constructor; readonly keeps the reference fixed, and the
        /// dictionary inside it is written only during that constructor.
        /// </summary>
        private static readonly AppliedTaskRuleMapping mapping;

        /// <summary>
        /// Wraps a dictionary from code to rule; being private, it can only be reached through the
        /// factory, whose only writes happen in the static constructor.
        /// </summary>
        private class AppliedTaskRuleMapping
        {
            /// <summary>
            /// T has no generic constraint, so its fit is checked only at run time: CreateInstance
            /// throws MissingMethodException when T has no public constructor taking an
            /// AppliedTaskNumber, and the cast throws InvalidCastException when T does not derive
            /// from AppliedTaskRule.
            /// </summary>
            public void AddMapping<T>(params AppliedTaskNumber[] codes)
            {
                foreach (var code in codes)
                {
                    // Checked per code as the loop runs, so with AddMapping<X>(A, B, A) the
                    // entries for A and B are already stored when the second A throws; an empty
                    // codes array adds nothing.
                    if (mappings.ContainsKey(code))
                    {
                        throw new ArgumentException(
                            "Applied task number " + code + " already exists in mapping dictionary");
                    }
                    // The code is the single constructor argument, so each rule is built with the
                    // number it is registered under.
                    var rule = (AppliedTaskRule) Activator.CreateInstance(typeof(T), code);
                    mappings.Add(code, rule);
                }
            }

            public AppliedTaskRule GetRuleForCode(AppliedTaskNumber code)
            {
                // An unmapped code raises ArgumentException naming that code, rather than the
                // KeyNotFoundException the indexer below would give.
                if (!mappings.ContainsKey(code))
                {
                    throw new ArgumentException("Rule for applied task number " + code + " does not exist");
                }
                return mappings[code];
            }
            /// <summary>
            /// Holds one rule object per code; filled only through AddMapping and read only through
            /// GetRuleForCode.
            /// </summary>
            private readonly IDictionary<AppliedTaskNumber, AppliedTaskRule> mappings =
                new Dictionary<AppliedTaskNumber, AppliedTaskRule>();
        }
    }

    /// <summary>
    /// Rule for NccConserverPushNotificationServer: it gives Workstation as node type and
    /// ComputerIp as its one required task, the same settings as ConServerAppliedTaskRule.
    /// </summary>
    public class СutomerPushNotificationServerAppliedTaskRule : AppliedTaskRule
    {
        public СutomerPushNotificationServerAppliedTaskRule(AppliedTaskNumber code) : base(code) {}

        protected override NodeTypeForAppliedTask NodeType { get { return NodeTypeForAppliedTask.Workstation; } }
        
        /// <summary>
        /// A new one-element array is built on each read, so a caller that changes it does not
        /// affect later reads.
        /// </summary>
        protected override AppliedTaskNumber[] RequiredTasks { get { return new[] { AppliedTaskNumber.ComputerIp }; } }
    }
}
