/*
 * Holds the network-description part of a license as ten LicenseProperty fields, with typed
 * properties that read and write each field's value through LicenseValue conversions. The
 * parameterless constructor builds every field with its default value. The other constructor and
 * Clone both start from those defaults and then overwrite single values or whole fields.
 * GetAllProperties hands callers eight of the fields, leaving out brand and network type.
 * GetDependentNetworksNumbers turns the dependent-network list into numbered text entries.
 */
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.License.Enumerations;
using Lantevan.WinNcc.Contracts.License.Sections;

namespace Lantevan.WinNcc.Contracts
{
	public class NetworkInformationSection : LicenseSection
	{
		/// <summary>
		/// First key produced by GetDependentNetworksNumbers and also the number the
		/// dependent-numbers property is built with; later entries take the numbers that follow it.
		/// </summary>
		public static readonly int DependentNetworksNumbersStartLine = 102;

		private LicenseProperty brandProperty;
		private LicenseProperty cryptoCoreTypeProperty;
		private LicenseProperty dependentNetworksCountProperty;
		private LicenseProperty dependentNetworksNumbersProperty;
		private LicenseProperty licenseOwnerNameProperty;
		private LicenseProperty mainNetworkNumberProperty;
		private LicenseProperty networkNumberProperty;
		private LicenseProperty networkTypeProperty;
		private LicenseProperty packetsFormatProperty;
		private LicenseProperty serverBoardsCountProperty;

		public NetworkInformationSection()
		{
			// Starts from an empty list, which the other constructor keeps when its list argument
			// is null.
			dependentNetworksNumbersProperty = new LicenseProperty(
					LicenseValue.FromIntArray(new List<int>()),
					DependentNetworksNumbersStartLine,
					"DependentNetworkNumbers",
					LicenseCategory.InformationAboutNetworkProperty,
					4);

			networkNumberProperty = new LicenseProperty(
					LicenseValue.FromInt(0),
					4,
					"OwnNetworkNumber",
					LicenseCategory.InformationAboutNetworkProperty,
					1);

			licenseOwnerNameProperty = new LicenseProperty(
					LicenseValue.FromString(null),
					3,
					"NetworkName",
					LicenseCategory.InformationAboutNetworkProperty,
					2);

			mainNetworkNumberProperty = new LicenseProperty(
					LicenseValue.FromInt(0),
					13,
					"MainNetworkNumber",
					LicenseCategory.InformationAboutNetworkProperty,
					3);

			packetsFormatProperty = new LicenseProperty(
					LicenseValue.FromString(null),
					10);

			dependentNetworksCountProperty = new LicenseProperty(
					LicenseValue.FromInt(0),
					101);

			serverBoardsCountProperty = new LicenseProperty(
					LicenseValue.FromInt(0),
					5);

			// Defaults to 2, the same default as the cryptoCoreType parameter of the other
			// constructor.
			cryptoCoreTypeProperty = new LicenseProperty(
					LicenseValue.FromNullableInt(2),
					6);

			brandProperty = new LicenseProperty(
					LicenseValue.FromInt(0));

			networkTypeProperty = new LicenseProperty(
					LicenseValue.FromInt(0));
		}

		/// <summary>
		/// Runs the parameterless constructor first, so every field exists before the public
		/// setters below overwrite its value.
		/// </summary>
		public NetworkInformationSection(
				int networkNumber,
				int mainNetworkNumber = 0,
				string licenseOwnerName = null,
				string packetsFormat = null,
				int dependentNetworksCount = 0,
				int serverBoardsCount = 0,
				int? cryptoCoreType = 2,
				IList<int> dependentNetworksNumbers = null,
				BrandType brandType = BrandType.ViPNet,
				LicenseNetworkType licenseNetworkType = LicenseNetworkType.Custom)
				: this()
		{
			NetworkNumber = networkNumber;
			MainNetworkNumber = mainNetworkNumber;
			// A null owner name is stored as an empty string, and any name is trimmed, so "  Main
			// " becomes "Main"; PacketsFormat is stored unchanged.
			LicenseOwnerName = (licenseOwnerName ?? string.Empty).Trim();
			PacketsFormat = packetsFormat;
			DependentNetworksCount = dependentNetworksCount;
			ServerBoardsCount = serverBoardsCount;
			CryptoCoreType = cryptoCoreType;

			// When the list is null, the empty list from the parameterless constructor stays in
			// place and null is not stored.
			if (dependentNetworksNumbers != null)
			{
				DependentNetworksNumbers = dependentNetworksNumbers;
			}

			Brand = brandType;
			NetworkType = licenseNetworkType;
		}

		public BrandType Brand
		{
			get { return (BrandType)brandProperty.Value.Value; }
			set { brandProperty.Value = (int)value; }
		}

		public int? CryptoCoreType
		{
			get { return ((int?)cryptoCoreTypeProperty.Value); }
			// An empty nullable stores null in place of a LicenseValue; otherwise the int is
			// converted to a LicenseValue.
			set { cryptoCoreTypeProperty.Value = value.HasValue ? (LicenseValue)value.Value : null; }
		}

		public int DependentNetworksCount
		{
			get { return (int)dependentNetworksCountProperty.Value; }
			set { dependentNetworksCountProperty.Value = value; }
		}

		/// <summary>
		/// Shares its backing property with DependentNetworksCount, so the count and this version
		/// live on the same LicenseProperty.
		/// </summary>
		public string DependentNetworksVersion
		{
			get { return dependentNetworksCountProperty.Version; }
			set { dependentNetworksCountProperty.Version = value; }
		}

		public IList<int> DependentNetworksNumbers
		{
			get { return (IList<int>)dependentNetworksNumbersProperty.Value.Value; }
			set { dependentNetworksNumbersProperty.Value = LicenseValue.FromIntArray(value); }
		}

		public string LicenseOwnerName
		{
			get { return (string)licenseOwnerNameProperty.Value; }
			set { licenseOwnerNameProperty.Value = value; }
		}

		public int MainNetworkNumber
		{
			get { return (int)mainNetworkNumberProperty.Value; }
			set { mainNetworkNumberProperty.Value = value; }
		}

		public int NetworkNumber
		{
			get { return (int)networkNumberProperty.Value; }
			set { networkNumberProperty.Value = value; }
		}

		/// <summary>
		/// Version kept on the same property that NetworkNumber reads and writes.
		/// </summary>
		public string NccVersion
		{
			get { return networkNumberProperty.Version; }
			set { networkNumberProperty.Version = value; }
		}

		public LicenseNetworkType NetworkType
		{
			get { return (LicenseNetworkType)networkTypeProperty.Value.Value; }
			set { networkTypeProperty.Value = (int)value; }
		}

		public string PacketsFormat
		{
			get { return (string)packetsFormatProperty.Value; }
			set { packetsFormatProperty.Value = value; }
		}

		public int ServerBoardsCount
		{
			get { return (int)serverBoardsCountProperty.Value; }
			set { serverBoardsCountProperty.Value = value; }
		}

		/// <summary>
		/// Returns eight of the ten fields; brandProperty and networkTypeProperty are not in the
		/// array, so callers walking these properties never see Brand or NetworkType.
		/// </summary>
		public override IEnumerable<LicenseProperty> GetAllProperties()
		{
			return new[]
				{
					cryptoCoreTypeProperty,
					dependentNetworksCountProperty,
					dependentNetworksNumbersProperty,
					licenseOwnerNameProperty,
					mainNetworkNumberProperty,
					networkNumberProperty,
					packetsFormatProperty,
					serverBoardsCountProperty
				};
		}

		/// <summary>
		/// Builds a section through the parameterless constructor, then the object initializer
		/// replaces all ten fields with the Clone results of this instance's fields, so the
		/// defaults it built are discarded.
		/// </summary>
		public override LicenseSection Clone()
		{
			var clone = new NetworkInformationSection
				{
					networkNumberProperty = networkNumberProperty.Clone(),
					mainNetworkNumberProperty = mainNetworkNumberProperty.Clone(),
					licenseOwnerNameProperty = licenseOwnerNameProperty.Clone(),
					packetsFormatProperty = packetsFormatProperty.Clone(),
					dependentNetworksCountProperty = dependentNetworksCountProperty.Clone(),
					serverBoardsCountProperty = serverBoardsCountProperty.Clone(),
					cryptoCoreTypeProperty = cryptoCoreTypeProperty.Clone(),
					dependentNetworksNumbersProperty = dependentNetworksNumbersProperty.Clone(),
					brandProperty = brandProperty.Clone(),
					networkTypeProperty = networkTypeProperty.Clone()
				};

			return clone;
		}

		/// <summary>
		/// Получает список номеров зависимых сетей.
		/// </summary>
		/// <returns>Возвращает словарь, где ключом является номер строки, а значением - номер сети.</returns>
		public Dictionary<int, string> GetDependentNetworksNumbers()
		{
			var networksNumbers = new Dictionary<int, string>();
			// A count of zero or less gives an empty dictionary even when the list has entries;
			// otherwise the list length, not DependentNetworksCount, decides how many entries are
			// made.
			if (DependentNetworksCount > 0)
			{
				// Keys rise by one per list entry, so they never collide; a list of 7 and 15
				// yields 102 → "7" and 103 → "15".
				int pos = DependentNetworksNumbersStartLine;
				foreach (int netnum in DependentNetworksNumbers)
				{
					networksNumbers.Add(pos, netnum.ToString());
					++pos;
				}
			}

			return networksNumbers;
		}
	}
}
