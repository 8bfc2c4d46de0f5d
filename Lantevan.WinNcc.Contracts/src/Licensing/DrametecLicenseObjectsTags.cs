/*
 * Holds the fixed tag strings used as property names and type values in licensing data, plus a
 * two-way map between AppliedTaskNumber values and their license object type tags. The static
 * constructor fills both dictionaries once, before the class is first used, through
 * AddLicenseRole. After that, lookups work in either direction. GetLicenseObjectTag and
 * IsRoleLicensed read the role-to-tag map, and RoleTags exposes the tag-to-role map for turning
 * type values read from license data back into roles.
 */
using System;
using System.Collections.Generic;

namespace Lantevan.WinNcc.Contracts.Licensing
{
	public class DrametecLicenseObjectsTags
	{
		/// <summary>
		/// Unlike the static readonly fields below, this is a const, so its value is copied into
		/// every assembly that uses it.
		/// </summary>
		public const string DependentNetworkNumberPropertyName = "dependent_network_number";

		/// <summary>
		/// These names are shared by DrametecXmlExtensions, which writes them, and LicenseContext,
		/// which uses them to query objects by type and version.
		/// </summary>
		public static readonly string ActivationDateProperty = "activation_date";
		public static readonly string ApplicationControl = "application_control";
		public static readonly string DependentNetworkProperty = "dependent_network";
		public static readonly string ExpirationDateProperty = "expiration_date";
		public static readonly string LicenseObjectIdProperty = "license_object_id";
		public static readonly string MaxInstallationProperty = "max_installations";
		public static readonly string MaxVersionProperty = "max_version";
		public static readonly string NccLicenseObject = "ncc";
		public static readonly string NetworkTypeProperty = "network_type";
		public static readonly string StateWatcherLicenseObject = "state-watcher";
		public static readonly string TypeProperty = "type";
		public static readonly string VersionProperty = "version";

		/// <summary>
		/// roles and tags mirror each other: each AddLicenseRole call writes one pair into both, so
		/// they always hold the same number of entries.
		/// </summary>
		private static readonly Dictionary<AppliedTaskNumber, string> roles = new Dictionary<AppliedTaskNumber, string>();
		private static readonly Dictionary<string, AppliedTaskNumber> tags = new Dictionary<string, AppliedTaskNumber>();


		/// <summary>
		/// Each role needs a distinct tag and each tag a distinct role, because Dictionary.Add
		/// throws on a repeated key in either map. A repeat here would make the type initializer
		/// fail, and every later use of the class would then throw TypeInitializationException.
		/// </summary>
		static DrametecLicenseObjectsTags()
		{
			AddLicenseRole(AppliedTaskNumber.CryptoService, "crypto-service");
			AddLicenseRole(AppliedTaskNumber.HW100CU, "coordinator-hw-100-cu");
			AddLicenseRole(AppliedTaskNumber.HWVPNM, "coordinator-hw-vpnm");
			AddLicenseRole(AppliedTaskNumber.HW100AU, "coordinator-hw-100-au");
			AddLicenseRole(AppliedTaskNumber.BusinessMail, "business-mail");
			AddLicenseRole(AppliedTaskNumber.Dispatcher, "dispatcher");
			AddLicenseRole(AppliedTaskNumber.CryptoServiceLinux, "crypto-service-linux");
			AddLicenseRole(AppliedTaskNumber.VipNetTerminal, "thinclient");
			AddLicenseRole(AppliedTaskNumber.RC, "registry-point");
			AddLicenseRole(AppliedTaskNumber.SafeDisk, "safedisk-v");
			AddLicenseRole(AppliedTaskNumber.ClientIOS, "android-client");
			AddLicenseRole(AppliedTaskNumber.IPLir, "client-windows");
			AddLicenseRole(AppliedTaskNumber.IPAddrServer, "coordinator-windows");
			AddLicenseRole(AppliedTaskNumber.HW110, "coordinator-hw-110");
			AddLicenseRole(AppliedTaskNumber.ViPNetSecurityGateway, "coordinator-hw-va");
			AddLicenseRole(AppliedTaskNumber.ServerTSP_OCSP, "server-tsp-ocsp");
			AddLicenseRole(AppliedTaskNumber.CoordinatorHW10, "coordinator-hw-10");
			AddLicenseRole(AppliedTaskNumber.CoordinatorHWMCM, "coordinator-hw-mcm");
			AddLicenseRole(AppliedTaskNumber.ViPNetFailover, "failover");
			AddLicenseRole(AppliedTaskNumber.CoordinatorKB100, "coordinator-kb-100");
			AddLicenseRole(AppliedTaskNumber.CoordinatorHWVA, "coordinator-hw-va-r");
			AddLicenseRole(AppliedTaskNumber.VipNetSdk, "vipnet-sdk");
			AddLicenseRole(AppliedTaskNumber.VipNetCluster, "vipnet-cluster");
			AddLicenseRole(AppliedTaskNumber.WebGate, "webgate");
			AddLicenseRole(AppliedTaskNumber.CoordinatorKB1000, "coordinator-kb1000");
			AddLicenseRole(AppliedTaskNumber.CoordinatorKB2000, "coordinator-kb2000");
			AddLicenseRole(AppliedTaskNumber.CoordinatorKB5000, "coordinator-kb5000");
			AddLicenseRole(AppliedTaskNumber.PublisherService, "publication-service");
			AddLicenseRole(AppliedTaskNumber.ClientSga, "client-sga");
			AddLicenseRole(AppliedTaskNumber.PolicyManager, "policy-manager");
			AddLicenseRole(AppliedTaskNumber.ServerTls, "server-tls");
			AddLicenseRole(AppliedTaskNumber.OrderPaymentSystemIntegration, "order-payment-system-integration");
			// Dictionary uses the default case-sensitive ordinal comparer here, so these tags
			// match only with the capital letter; "coordinator-hw-100-a" would not find HW100A in
			// RoleTags.
			AddLicenseRole(AppliedTaskNumber.HW100A, "coordinator-hw-100-A");
			AddLicenseRole(AppliedTaskNumber.HW100B, "coordinator-hw-100-B");
			AddLicenseRole(AppliedTaskNumber.HW100C, "coordinator-hw-100-C");
			AddLicenseRole(AppliedTaskNumber.HW1000, "coordinator-hw-1000");
			AddLicenseRole(AppliedTaskNumber.HW2000, "coordinator-hw-2000");
			// This tag equals StateWatcherLicenseObject, so the StateWatcher role and
			// LicenseContext.GetStateWatcherLicensedObject work with the same type value.
			AddLicenseRole(AppliedTaskNumber.StateWatcher, "state-watcher");
			AddLicenseRole(AppliedTaskNumber.HW100CHB, "coordinator-hw-100-chb");
			AddLicenseRole(AppliedTaskNumber.CoordinatorHW10VSG, "coordinator-hw-10-vsg");
			AddLicenseRole(AppliedTaskNumber.CoordinatorHW100Disk1VSG, "coordinator-hw-100");
			AddLicenseRole(AppliedTaskNumber.CoordinatorHW100Advanced, "coordinator-hw-100-vsg-advanced");
			AddLicenseRole(AppliedTaskNumber.CoordinatorHW1000VSG, "coordinator-hw-1000-vsg");
			AddLicenseRole(AppliedTaskNumber.CoordinatorHW2000VSG, "coordinator-hw-2000-vsg");
			AddLicenseRole(AppliedTaskNumber.CoordinatorVA100, "coordinator-va-100-vsg");
			AddLicenseRole(AppliedTaskNumber.CoordinatorVA1000, "coordinator-va-1000-vsg");
			AddLicenseRole(AppliedTaskNumber.CoordinatorVA2000, "coordinator-va-2000-vsg");
			AddLicenseRole(AppliedTaskNumber.CoordinatorHW100D, "coordinator-hw-100-d");
			AddLicenseRole(AppliedTaskNumber.CoordinatorHW50A, "coordinator-hw-50-a");
			AddLicenseRole(AppliedTaskNumber.CoordinatorHW50B, "coordinator-hw-50-b");
			AddLicenseRole(AppliedTaskNumber.Communicator, "communicator");
			AddLicenseRole(AppliedTaskNumber.ViPNetFailover100, "failover-100");
			AddLicenseRole(AppliedTaskNumber.ViPNetFailover1000, "failover-1000");
			AddLicenseRole(AppliedTaskNumber.ViPNetFailover2000, "failover-2000");
			AddLicenseRole(AppliedTaskNumber.CoordinatorVA500, "coordinator-va-500-vsg");
			AddLicenseRole(AppliedTaskNumber.ViPNetFailover500, "failover-500");
			AddLicenseRole(AppliedTaskNumber.HW1000C, "coordinator-hw-1000-c");
			AddLicenseRole(AppliedTaskNumber.HW1000D, "coordinator-hw-1000-d");
			AddLicenseRole(AppliedTaskNumber.HW5000, "coordinator-hw-5000");
			AddLicenseRole(AppliedTaskNumber.IG10, "coordinator-ig10");
			AddLicenseRole(AppliedTaskNumber.IPSecGatewayConnection, "ipsec-site2site");
			AddLicenseRole(AppliedTaskNumber.IPSecClientToSite, "ipsec-client2site");
			AddLicenseRole(AppliedTaskNumber.StateWatcherHW1000, "state-watcher-hw-1000");
			AddLicenseRole(AppliedTaskNumber.StateWatcherHW2000, "state-watcher-hw-2000");
			AddLicenseRole(AppliedTaskNumber.StateWatcherVA, "state-watcher-va");
			AddLicenseRole(AppliedTaskNumber.HW50AU, "coordinator-hw-50-au");
			AddLicenseRole(AppliedTaskNumber.HWRPi, "coordinator-rpi");
			AddLicenseRole(AppliedTaskNumber.xF100, "xf100");
			AddLicenseRole(AppliedTaskNumber.xF1000, "xf1000");
			AddLicenseRole(AppliedTaskNumber.xF2000, "xf2000");
			AddLicenseRole(AppliedTaskNumber.xF5000, "xf5000");
			AddLicenseRole(AppliedTaskNumber.ConServer, "conserver");
			AddLicenseRole(AppliedTaskNumber.CPNs, "cpns");
			AddLicenseRole(AppliedTaskNumber.IG10A0, "coordinator-ig10-a0");
			AddLicenseRole(AppliedTaskNumber.IG10A1, "coordinator-ig10-a1");
			AddLicenseRole(AppliedTaskNumber.IG100A0, "coordinator-ig100-a0");
			AddLicenseRole(AppliedTaskNumber.IG100A1, "coordinator-ig100-a1");
			AddLicenseRole(AppliedTaskNumber.IG10B0, "coordinator-ig10-b0");
			AddLicenseRole(AppliedTaskNumber.IG10B1, "coordinator-ig10-b1");
			AddLicenseRole(AppliedTaskNumber.IG100B0, "coordinator-ig100-b0");
			AddLicenseRole(AppliedTaskNumber.IG100B1, "coordinator-ig100-b1");
			AddLicenseRole(AppliedTaskNumber.xFVA, "xfva");
			AddLicenseRole(AppliedTaskNumber.ClientForLinux, "client-linux");
		}


		/// <summary>
		/// Returns the dictionary filled by the static constructor, keyed by tag, so a type value
		/// read from license data maps back to its AppliedTaskNumber.
		/// </summary>
		public static Dictionary<string, AppliedTaskNumber> RoleTags
		{
			get
			{
				return tags;
			}
		}

		/// <summary>
		/// A role with no registered tag throws ArgumentOutOfRangeException, whose parameter-name
		/// text holds the role value; call IsRoleLicensed first to test without throwing.
		/// </summary>
		public static string GetLicenseObjectTag(AppliedTaskNumber appliedTaskNumber)
		{
			if (!roles.ContainsKey(appliedTaskNumber))
			{
				throw new ArgumentOutOfRangeException(String.Format("AppliedTaskNumber = {0}", appliedTaskNumber));
			}

			return roles[appliedTaskNumber];
		}

		/// <summary>
		/// True exactly for the roles given a tag in the static constructor, so any role missing
		/// from that list counts as not licensed.
		/// </summary>
		public static bool IsRoleLicensed(AppliedTaskNumber appliedTaskNumber)
		{
			return roles.ContainsKey(appliedTaskNumber);
		}

		/// <summary>
		/// Writes to tags first, so a repeated tag throws before roles changes, while a repeated
		/// role throws after tags already holds the new tag.
		/// </summary>
		private static void AddLicenseRole(AppliedTaskNumber appliedTaskNumber, string licenseTag)
		{
			tags.Add(licenseTag, appliedTaskNumber);
			roles.Add(appliedTaskNumber, licenseTag);
		}

	}
}
