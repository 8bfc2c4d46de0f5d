/*
 * Holds three license limits, the tunnels count and the outer and inner user certificates counts,
 * as LicenseProperty fields exposed as LicenseValue properties with matching version strings. Each
 * field starts as LicenseValue.Forbidden and is built to accept an infinite value. The
 * three-argument constructor overwrites those defaults through the setters, and Clone swaps in
 * copies of all three fields.
 */
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.License.Sections;

namespace Lantevan.WinNcc.Contracts
{
	public class NetworkObjectsSection : LicenseSection
	{
		private LicenseProperty innerUsersCertificatesCountProperty;
		private LicenseProperty outerUsersCertificatesCountProperty;
		private LicenseProperty tunnelsCountProperty;

		public NetworkObjectsSection()
		{
			// Built with allowInfinite, like the two below, so an unlimited value is accepted;
			// until a value is set the limit reads as Forbidden.
			tunnelsCountProperty = new LicenseProperty(
					LicenseValue.Forbidden,
					19,
					"SameTimeTunneledCount",
					LicenseCategory.ParametersAdditionRoles,
					7,
					allowInfinite: true);

			outerUsersCertificatesCountProperty = new LicenseProperty(
					LicenseValue.Forbidden,
					63,
					"OuterUsersCertificates",
					LicenseCategory.NetworkObjectsLimitCount,
					8,
					allowInfinite: true);

			innerUsersCertificatesCountProperty = new LicenseProperty(
					LicenseValue.Forbidden,
					64,
					"VipnetUsersCertificates",
					LicenseCategory.NetworkObjectsLimitCount,
					9,
					allowInfinite: true);
		}

		/// <summary>
		/// tunnelsCount is taken as an int and converted to a LicenseValue by the TunnelsCount
		/// setter, while the two certificate limits are passed in as LicenseValue directly.
		/// </summary>
		public NetworkObjectsSection(
				int tunnelsCount,
				LicenseValue outerUsersCertificatesCount,
				LicenseValue innerUsersCertificatesCount) : this()
		{
			TunnelsCount = tunnelsCount;
			OuterUsersCertificatesCount = outerUsersCertificatesCount;
			InnerUsersCertificatesCount = innerUsersCertificatesCount;
		}

		public LicenseValue InnerUsersCertificatesCount
		{
			get { return innerUsersCertificatesCountProperty.Value; }
			set { innerUsersCertificatesCountProperty.Value = value; }
		}

		public string InnerUsersCertificatesVersion
		{
			get { return innerUsersCertificatesCountProperty.Version; }
			set { innerUsersCertificatesCountProperty.Version = value; }
		}

		/// <summary>
		/// Reads IsUnlimited from the stored value; tunnels have no such shortcut, so callers check
		/// them through TunnelsCount.
		/// </summary>
		public bool IsInnerUsersCertificatesCountUnlimited
		{
			get { return innerUsersCertificatesCountProperty.Value.IsUnlimited; }
		}

		public bool IsOuterUsersCertificatesUnlimited
		{
			get { return outerUsersCertificatesCountProperty.Value.IsUnlimited; }
		}

		public LicenseValue OuterUsersCertificatesCount
		{
			get { return outerUsersCertificatesCountProperty.Value; }
			set { outerUsersCertificatesCountProperty.Value = value; }
		}

		public string OuterUsersCertificatesVersion
		{
			get { return outerUsersCertificatesCountProperty.Version; }
			set { outerUsersCertificatesCountProperty.Version = value; }
		}

		public LicenseValue TunnelsCount
		{
			get { return tunnelsCountProperty.Value; }
			set { tunnelsCountProperty.Value = value; }
		}

		public string TunnelsCountVersion
		{
			get { return tunnelsCountProperty.Version; }
			set { tunnelsCountProperty.Version = value; }
		}

		/// <summary>
		/// Every field of this section is returned, unlike NetworkInformationSection, which leaves
		/// two of its fields out.
		/// </summary>
		public override IEnumerable<LicenseProperty> GetAllProperties()
		{
			return new[] { innerUsersCertificatesCountProperty, outerUsersCertificatesCountProperty, tunnelsCountProperty };
		}

		/// <summary>
		/// The Forbidden defaults from the parameterless constructor are replaced at once by clones
		/// of this instance's three fields.
		/// </summary>
		public override LicenseSection Clone()
		{
			var clone = new NetworkObjectsSection
				{
					tunnelsCountProperty = tunnelsCountProperty.Clone(),
					outerUsersCertificatesCountProperty = outerUsersCertificatesCountProperty.Clone(),
					innerUsersCertificatesCountProperty = innerUsersCertificatesCountProperty.Clone()
				};

			return clone;
		}
	}
}
