using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.License.Sections;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.Contracts.Helpers
{
	/// <summary>
	/// Реализует методы сериализации и десериализации классов, описывающих "регистрационные атрибуты"
	/// </summary>
	public class RegLicenseSerializer : LicenseSerializer
	{
		#region Methods

		/// <summary>
		/// Убирает из лицензионного файла некорректный код, связанный с особенностью сериализации <see cref="System.Data.SqlTypes.SqlString"/>
		/// </summary>
		/// <param name="xml">Xml, который содержит лицензию</param>
		/// <returns>Лицензия, очищенная от проблемного кода</returns>
		public override string ClearLicenseContent(string xml)
		{
			// The whole text is rewritten, not only tags, so " />" inside an element value also
			// loses its space. Example: "<Fax />" becomes "<Fax/>".
			return xml.Replace(" />", "/>");
		}

		/// <summary>
		/// Производит десериализацию
		/// </summary>
		/// <param name="id">Идентификатор</param>
		/// <param name="xml">XML представление</param>
		/// <returns>Класс, описывающий атрибуты в зарегистрированной лицензии</returns>
		public override LicenseInfo FromXml(int? id, string xml, byte[] changeStamp)
		{
			// Null, empty or whitespace-only input returns null and never reaches the
			// deserializer. Callers must treat null as "no licence stored".
			if (string.IsNullOrWhiteSpace(xml))
				return null;

			// Each section is typed as the abstract base and cast to its concrete contract below.
			// A section that deserializes as another known type throws InvalidCastException. A
			// section that comes back null throws NullReferenceException at its first copy.
			RegLicenseSerializationContract contract = SerializerHelper.DataContractSerializer.Deserialize<RegLicenseSerializationContract>(xml);
			// Id and change stamp are passed through unchanged. They come from storage, not from
			// the XML.
			return GetLicenseFromContract(contract, id, changeStamp);
		}

		/// <summary>
		/// Производит сериализацию
		/// </summary>
		/// <param name="license">Объект, описывающий лицензию</param>
		/// <returns>Лицензия, записанная в XML представление</returns>
		public override string ToXml(LicenseInfo license)
		{
			// Only a null licence gives a result, the empty string. Any other licence reaches
			// CopyDataToContract, which always throws, so this path never returns XML.
			if (license == null)
				return string.Empty;

			// The contract constructor creates every section before the copy step.
			RegLicenseSerializationContract contract = new RegLicenseSerializationContract();
			// This call always throws InvalidOperationException. The lines after it are never
			// reached.
			CopyDataToContract(contract, license);
			return SerializerHelper.DataContractSerializer.Serialize(contract);
		}

		private void CopyDataToContract(RegLicenseSerializationContract contract, LicenseInfo license)
		{
			// This throws unconditionally, so this format can be read but never written.
			throw new InvalidOperationException("Данный формат сериализации больше не поддерживается.");
		}

		private LicenseInfo GetLicenseFromContract(RegLicenseSerializationContract contract, int? id, byte[] changeStamp)
		{
			// The licence is always stamped with LicenseVersion.Reg, whatever the XML contains.
			LicenseInfo license = new LicenseInfo(LicenseVersion.Reg);

			license.Id = id;
			license.ChangeStamp = changeStamp;

			//	Информация о регистрационных атрибутах
			license.AppTaskRegistrationAttributes.AddressesInWebGateCount = ((AppTaskRegistrationAttributesContract)contract.AppTaskRegistrationAttributes).AddressesInWebGateCount;
			license.AppTaskRegistrationAttributes.ChildServersInStateWatcherCount = ((AppTaskRegistrationAttributesContract)contract.AppTaskRegistrationAttributes).ChildServersInStateWatcherCount;
			license.AppTaskRegistrationAttributes.ClustersInVipNetClusterCount = ((AppTaskRegistrationAttributesContract)contract.AppTaskRegistrationAttributes).ClustersInVipNetClusterCount;
			license.AppTaskRegistrationAttributes.NodesInPolicyManagerCount = ((AppTaskRegistrationAttributesContract)contract.AppTaskRegistrationAttributes).NodesInPolicyManagerCount;
			license.AppTaskRegistrationAttributes.NodesInStateWatcherCount = ((AppTaskRegistrationAttributesContract)contract.AppTaskRegistrationAttributes).NodesInStateWatcherCount;

			//	Контактная информация разработчика
			license.Contacts.Copyright = ((ContactInformationContract)contract.Contacts).Copyright;
			license.Contacts.Email = ((ContactInformationContract)contract.Contacts).Email;
			license.Contacts.EmailInternational = ((ContactInformationContract)contract.Contacts).EmailInternational;
			license.Contacts.Fax = ((ContactInformationContract)contract.Contacts).Fax;
			license.Contacts.FaxInternational = ((ContactInformationContract)contract.Contacts).FaxInternational;
			license.Contacts.Phones = ((ContactInformationContract)contract.Contacts).Phones;
			license.Contacts.PhonesInternational = ((ContactInformationContract)contract.Contacts).PhonesInternational;
			license.Contacts.WebAddress = ((ContactInformationContract)contract.Contacts).WebAddress;
			license.Contacts.WebAddressInternational = ((ContactInformationContract)contract.Contacts).WebAddressInternational;

			//	Описание свойств лицензии
			license.LicenseProperties.Copyright = ((LicensePropertiesContract)contract.LicenseProperties).Copyright;
			license.LicenseProperties.DurationInDays = ((LicensePropertiesContract)contract.LicenseProperties).DurationInDays;

			// A stored 0 means no duration, so it becomes null. Example: 0 gives null, 365 stays
			// 365.
			if (license.LicenseProperties.DurationInDays == 0)
				license.LicenseProperties.DurationInDays = null;

			// The expiry date is copied as is, including null.
			license.LicenseProperties.ExpirationDate = ((LicensePropertiesContract)contract.LicenseProperties).ExpirationDate;
			license.LicenseProperties.LicenseCreator = ((LicensePropertiesContract)contract.LicenseProperties).LicenseCreator;

			//	Информация о лицензиате
			license.NetworkInformation.CryptoCoreType = ((NetworkInformationContract)contract.NetworkInformation).CryptoCoreType;
			license.NetworkInformation.DependentNetworksCount = ((NetworkInformationContract)contract.NetworkInformation).DependentNetworksCount;
			license.NetworkInformation.DependentNetworksNumbers = ((NetworkInformationContract)contract.NetworkInformation).DependentNetworksNumbers;
			license.NetworkInformation.LicenseOwnerName = ((NetworkInformationContract)contract.NetworkInformation).LicenseOwnerName;
			license.NetworkInformation.MainNetworkNumber = ((NetworkInformationContract)contract.NetworkInformation).MainNetworkNumber;
			license.NetworkInformation.NetworkNumber = ((NetworkInformationContract)contract.NetworkInformation).NetworkNumber;
			license.NetworkInformation.PacketsFormat = ((NetworkInformationContract)contract.NetworkInformation).PacketsFormat;
			license.NetworkInformation.ServerBoardsCount = ((NetworkInformationContract)contract.NetworkInformation).ServerBoardsCount;

			//	Сетевые объекты
			license.NetworkObjects.InnerUsersCertificatesCount = GetLicenseValueFromLegacy(((NetworkObjectsContract)contract.NetworkObjects).InnerUsersCertificatesCount, isCoreRole: true);
			license.NetworkObjects.OuterUsersCertificatesCount = GetLicenseValueFromLegacy(((NetworkObjectsContract)contract.NetworkObjects).OuterUsersCertificatesCount, isCoreRole: true);
			license.NetworkObjects.TunnelsCount = ((NetworkObjectsContract)contract.NetworkObjects).TunnelsCount;

			//	Версии
			license.VersionInfo.AppControl_Version = ((VersionInfoContract)contract.VersionInfo).AppControl_Version;
			license.VersionInfo.CCC_Version = ((VersionInfoContract)contract.VersionInfo).CCC_Version;
			license.VersionInfo.Dispatcher_Version = ((VersionInfoContract)contract.VersionInfo).Dispatcher_Version;
			license.VersionInfo.IPLIR_Version = ((VersionInfoContract)contract.VersionInfo).IPLIR_Version;
			license.VersionInfo.KCA_Version = ((VersionInfoContract)contract.VersionInfo).KCA_Version;
			license.VersionInfo.MAIL_Version = ((VersionInfoContract)contract.VersionInfo).MAIL_Version;
			license.VersionInfo.PaymentProgram_Version = ((VersionInfoContract)contract.VersionInfo).PaymentProgram_Version;
			license.VersionInfo.SCONFIG_Version = ((VersionInfoContract)contract.VersionInfo).SCONFIG_Version;
			license.VersionInfo.VIPNET_Version = ((VersionInfoContract)contract.VersionInfo).VIPNET_Version;

			// This date is read before the loop because the loop uses it both to skip entries and
			// to build attributes.
			DateTime? expirationDate = ((LicensePropertiesContract)contract.LicenseProperties).StateWatcherExpirationDate;
			// The State Watcher expiry is applied here as well as per role in the loop. Both steps
			// use the same date value.
			AddStateWatcherWithExpirationDate(expirationDate, license);

			//	Описание лицензии
			foreach (KeyValuePair<AppliedTaskNumber, int> pair in ((ApplicationTaskRegistrationContract)contract.ApplicationTaskRegistration).LicenseCount)
			{
				//	Если зарегистрировано нуль компонентов "ПК StateWatcher". То признак заканчивающейся лицензии нам не важен.
				if (pair.Key == AppliedTaskNumber.StateWatcher && expirationDate != null && pair.Value == 0)
					continue;

				// Only the State Watcher role carries attributes. When it has no date, its
				// attributes still exist with a null ExpirationDate. Every other role gets null.
				var attributes = pair.Key == AppliedTaskNumber.StateWatcher ? new LicenseObjectAttributes { ExpirationDate = expirationDate } : null;

				// Role counts use the isInfinity form of the legacy conversion, unlike the
				// isCoreRole form used for certificates. The two must not be swapped.
				license.SetRoleValue(pair.Key, GetLicenseValueFromLegacy(pair.Value, isInfinity: true), attributes);
			}

			// Roles absent from LicenseCount are never set here. Example: a dictionary holding
			// only StateWatcher=0 with a date adds no roles at all.
			return license;
		}

		#endregion

		#region Classes for serialization

		/// <summary>
		/// Namespace and Name fix the root element of stored licences, so changing either stops old
		/// XML from being read. DataMember Order values 1 to 7 fix the expected element order:
		/// VersionInfo, ApplicationTaskRegistration, AppTaskRegistrationAttributes, Contacts,
		/// LicenseProperties, NetworkObjects, NetworkInformation. Every concrete section type must
		/// stay in the KnownType list because the properties are declared as the abstract base.
		/// </summary>
		[DataContract(Namespace = "http://winncc.lantevan.ru", Name = "LicenseInfo")]
		[KnownType(typeof(NetworkInformationContract))]
		[KnownType(typeof(AppTaskRegistrationAttributesContract))]
		[KnownType(typeof(VersionInfoContract))]
		[KnownType(typeof(ApplicationTaskRegistrationContract))]
		[KnownType(typeof(LicensePropertiesContract))]
		[KnownType(typeof(NetworkObjectsContract))]
		[KnownType(typeof(ContactInformationContract))]
		private class RegLicenseSerializationContract
		{
			/// <summary>
			/// Инициализирует новый экземпляр класса <see cref="RegLicenseSerializationContract"/>.
			/// </summary>
			public RegLicenseSerializationContract()
			{
				// Each section starts as its own concrete type, so a contract built in code never
				// holds nulls.
				VersionInfo = new VersionInfoContract();
				ApplicationTaskRegistration = new ApplicationTaskRegistrationContract();
				AppTaskRegistrationAttributes = new AppTaskRegistrationAttributesContract();
				Contacts = new ContactInformationContract();
				LicenseProperties = new LicensePropertiesContract();
				NetworkObjects = new NetworkObjectsContract();
				NetworkInformation = new NetworkInformationContract();
			}

			#region Properties for serializations

			/// <summary>
			/// Свойство, содержащее регистрационные атрибуты приложения
			/// </summary>
			[DataMember(Order = 3)]
			public LicenseSectionContract AppTaskRegistrationAttributes { get; private set; }

			/// <summary>
			/// Свойство, содержащее количество выделенных лицензий по ролям приложения
			/// </summary>
			[DataMember(Order = 2)]
			public LicenseSectionContract ApplicationTaskRegistration { get; private set; }

			/// <summary>
			/// Свойство, содержащее всю контактную информацию о производителе лицензии
			/// </summary>
			[DataMember(Order = 4)]
			public LicenseSectionContract Contacts { get; private set; }

			/// <summary>
			/// Свойство с информацией о лицензии
			/// </summary>
			[DataMember(Order = 5)]
			public LicenseSectionContract LicenseProperties { get; private set; }

			/// <summary>
			/// Свойство с информацией о лицензиате
			/// </summary>
			[DataMember(Order = 7)]
			public LicenseSectionContract NetworkInformation { get; private set; }

			/// <summary>
			/// Свойство, содержащее описание сетевых объектов
			/// </summary>
			[DataMember(Order = 6)]
			public LicenseSectionContract NetworkObjects { get; private set; }

			/// <summary>
			/// Свойство, содержащее версии приложений, для которых была выдана 
			/// текущая лицензия
			/// </summary>
			[DataMember(Order = 1)]
			public LicenseSectionContract VersionInfo { get; private set; }

			#endregion
		}

		/// <summary>
		/// This base has no members. It only lets every section share one declared type, so each
		/// stored section must name its concrete type.
		/// </summary>
		[DataContract(Namespace = "http://winncc.lantevan.ru", Name = "LicenseSection")]
		private abstract class LicenseSectionContract
		{
		}

		/// <summary>
		/// The contract Name is part of the stored format and must not change.
		/// </summary>
		[DataContract(Namespace = "http://winncc.lantevan.ru", Name = "ApplicationTaskRegistrationSection")]
		private class ApplicationTaskRegistrationContract : LicenseSectionContract
		{
			/// <summary>
			/// Инициализирует новый экземпляр класса <see cref="ApplicationTaskRegistrationContract"/>.
			/// </summary>
			public ApplicationTaskRegistrationContract()
			{
				// LicenseCount maps a role to its legacy count. Each entry becomes one
				// SetRoleValue call, except a State Watcher entry with count 0 that has a date.
				this.LicenseCount = new Dictionary<AppliedTaskNumber, int>();
			}

			/// <summary>
			/// Словарь, отображающий роли на количество выделенных лицензий
			/// </summary>
			[DataMember]
			public IDictionary<AppliedTaskNumber, int> LicenseCount { get; private set; }
		}

		/// <summary>
		/// Both CertificationRequestsRestriction counts are read from XML but never copied into the
		/// licence.
		/// </summary>
		[DataContract(Namespace = "http://winncc.lantevan.ru", Name = "AppTaskRegistrationAttributesSection")]
		private class AppTaskRegistrationAttributesContract : LicenseSectionContract
		{
			#region Properties for serialization

			/// <summary>
			/// Свойство, содержащий количество точек присутствия центра заказов VipService
			/// </summary>
			[DataMember]
			public int AddressesInWebGateCount { get; set; }

			/// <summary>
			/// Свойство, содержащий максимально допустимое количество обрабатываемых клиентских запросов для совместного использования 9
			/// </summary>
			[DataMember]
			public int CertificationRequestsRestrictionCountFirst { get; set; }

			/// <summary>
			/// Свойство, содержащий максимально допустимое количество обрабатываемых клиентских запросов для постоянных лицензиатов
			/// </summary>
			[DataMember]
			public int CertificationRequestsRestrictionCountSecond { get; set; }

			/// <summary>
			/// Свойство, описывающей количество дочерних систем watcher-а
			/// </summary>
			[DataMember]
			public int ChildServersInStateWatcherCount { get; set; }

			/// <summary>
			/// Свойство, описывающее количество кластеров, на которые разрешается
			/// разделить сеть ViPNet в программном комплексе ViPNet Policy Manager
			/// </summary>
			[DataMember]
			public int ClustersInVipNetClusterCount { get; set; }

			/// <summary>
			/// Свойство, описывающее количество объектов, под которыми понимаются программные и
			/// программно-аппаратные ключи шифрования, которые разрешается зарегистрировать 
			/// в программном комплексе ViPNet Policy Manager.
			/// </summary>
			[DataMember]
			public int NodesInPolicyManagerCount { get; set; }

			/// <summary>
			/// Свойство, описывающей количество объектов сети ViPNet, которые разрешается
			/// зарегистрировать в программном комплексе ViPNet Security Control Center
			/// </summary>
			[DataMember]
			public int NodesInStateWatcherCount { get; set; }

			#endregion
		}

		/// <summary>
		/// DurationInDays is a non-nullable int here. The reader maps 0 to null, while other
		/// values, including -1, pass through unchanged.
		/// </summary>
		[DataContract(Namespace = "http://winncc.lantevan.ru", Name = "LicensePropertiesSection")]
		private class LicensePropertiesContract : LicenseSectionContract
		{
			#region Properties for serialization

			/// <summary>
			/// Свойство, содержащее копирайтер файла лицензии
			/// </summary>
			[DataMember]
			public string Copyright { get; set; }

			/// <summary>
			/// Свойство, содержащее описание длительности действия лицензии. Если
			/// свойство равно -1, то данное свойство игнорируется, иначе
			/// {@link fttп://java.sun.com/javase/6/docs/api/java/util/Date.html Date}
			/// </summary>
			[DataMember]
			public int DurationInDays { get; set; }

			/// <summary>
			/// Свойство, описывающее факт окончания действия лицензии
			/// {@link fttп://java.sun.com/javase/6/docs/api/java/util/Date.html Date}
			/// </summary>
			[DataMember]
			public DateTime? ExpirationDate { get; set; }

			/// <summary>
			/// Свойство, содержащее "прикладную подпись" разработчика лицензии
			/// </summary>
			[DataMember]
			public string LicenseCreator { get; set; }

			/// <summary>
			/// Свойство, содержащее окончание действия лицензии для роли "ПК StateWatcher".
			/// Если свойство == null, то данное свойство игнорируется, иначе
			/// {@link fttп://java.sun.com/javase/6/docs/api/java/util/Date.html Date}
			/// </summary>
			[DataMember]
			public DateTime? StateWatcherExpirationDate { get; set; }

			#endregion
		}

		/// <summary>
		/// Класс для сериализации свойств лицензии, которые описывают контактные настройки производителя лицензии
		/// </summary>
		[DataContract(Namespace = "http://winncc.lantevan.ru", Name = "ContactInformationSection")]
		private class ContactInformationContract : LicenseSectionContract
		{
			#region Properties for serialization

			/// <summary>
			/// Свойство, содержащее копирайтер производителя 
			/// (обязательный, недопустим {@code null} или {@code &quot;&quot;})
			/// </summary>
			[DataMember]
			public string Copyright { get; set; }

			/// <summary>
			/// Свойство, содержащее электронный почтовый ящик производителя
			/// (обязательный, недопустим {@code null} или {@code &quot;&quot;})
			/// </summary>
			[DataMember]
			public string Email { get; set; }

			/// <summary>
			/// Свойство, содержащее междунородный электронный почтовый ящик производителя
			/// (обязательный, недопустим {@code null} или {@code &quot;&quot;})
			/// </summary>
			[DataMember]
			public string EmailInternational { get; set; }

			/// <summary>
			/// Свойство, содержащее номер факса производителя
			/// (обязательный, недопустим {@code null} или {@code &quot;&quot;})
			/// </summary>
			[DataMember]
			public string Fax { get; set; }

			/// <summary>
			/// Свойство, содержащее междунородный номер факса производителя
			/// (обязательный, недопустим {@code null} или {@code &quot;&quot;})
			/// </summary>
			[DataMember]
			public string FaxInternational { get; set; }

			/// <summary>
			/// Свойство, содержащее телефонные номера производителя
			/// (обязательный, недопустим {@code null} или {@code &quot;&quot;})
			/// </summary>
			[DataMember]
			public string Phones { get; set; }

			/// <summary>
			/// Свойство, содержащее междунородные телефонные номера производителя
			/// (обязательный, недопустим {@code null} или {@code &quot;&quot;})
			/// </summary>
			[DataMember]
			public string PhonesInternational { get; set; }

			/// <summary>
			/// Свойство, содержащее web-ресурс производителя
			/// (обязательный, недопустим {@code null} или {@code &quot;&quot;})
			/// </summary>
			[DataMember]
			public string WebAddress { get; set; }

			/// <summary>
			/// Свойство, содержащее международный web-ресурс производителя
			/// (обязательный, недопустим {@code null} или {@code &quot;&quot;})
			/// </summary>
			[DataMember]
			public string WebAddressInternational { get; set; }
			#endregion
		}

		/// <summary>
		/// These values are copied to NetworkInformation one for one, with no checks. The
		/// per-licence rules in the property comments are not enforced here.
		/// </summary>
		[DataContract(Namespace = "http://winncc.lantevan.ru", Name = "NetworkInformationSection")]
		private class NetworkInformationContract : LicenseSectionContract
		{
			#region Properties for serialization

			/// <summary>
			/// Свойство, содержащее тип криптоядра
			/// </summary>
			[DataMember]
			public int? CryptoCoreType { get; set; }

			/// <summary>
			/// Свойство, содержащее количество дочерних сетей панели доверия. {@code != null} и для лицензии 
			/// KC-1.4.1 должно быть больше нуля. В случае, если было указано нулевое значение, оно обрабатывается 
			/// аналогично ситуации {@code null}. Для остальных лицензий свойство игнорируется
			/// </summary>
			[DataMember]
			public int DependentNetworksCount { get; set; }

			/// <summary>
			/// Свойство, содержащее номера дочернх сетей панели доверия. Если {@code null} то данное
			/// свойство игнорируется. Для лицензии KC-1.4.1 должно быть проинициализировано, для
			/// лицензии PC-1.4.1 игнорируется
			/// </summary>
			[DataMember]
			public IList<int> DependentNetworksNumbers { get; set; }

			/// <summary>
			/// Свойство, содержащее описание владельца лицензии {@code != null} или
			/// {@code != &quot;&quot;} . Для лицензий NS-1.3.1 и ST-1.3.1 игнорируется
			/// </summary>
			[DataMember]
			public string LicenseOwnerName { get; set; }

			/// <summary>
			/// Свойство, содержащее номер сети ViPNet основной панели доверия. Если данное свойство 
			/// не проинициализировано, то <see cref="DependentNetworksCount"/> игнорируется.  
			/// Для лицензии KC-1.4.1 должно быть проинициализировано, для
			/// лицензий PC-1.4.1 и NS-1.3.1 должно быть равно -1
			/// </summary>
			[DataMember]
			public int MainNetworkNumber { get; set; }

			/// <summary>
			/// Свойство, содержащее номер сети ViPNet, для которой выпущена
			/// текущая лицензия
			/// </summary>
			[DataMember]
			public int NetworkNumber { get; set; }

			/// <summary>
			/// Свойство, содержащее описание форматов пакетов. {@code
			/// != null} и если лицензия KC-1.4.1 указанная строка
			/// интерпретируются как
			/// {@link ru.lantevan.license.enums.PacketsFormatType}.
			/// Если значение отлично от
			/// {@link ru.lantevan.license.enums.PacketsFormatType#LANTEVAN_PACKETS_FORMAT LANTEVAN_PACKETS_FORMAT} или
			/// {@link ru.lantevan.license.enums.PacketsFormatType#ARBITRARY_PACKETS_FORMAT ARBITRARY_PACKETS_FORMAT}
			/// или {@code null}, то свойство инициализируется значением
			/// {@link ru.lantevan.license.enums.PacketsFormatType#LANTEVAN_PACKETS_FORMAT LANTEVAN_PACKETS_FORMAT}
			/// </summary>
			[DataMember]
			public string PacketsFormat { get; set; }

			/// <summary>
			/// Свойство, содержащее описание серверных плат {@code != null}. Для
			/// лицензии KC-1.4.1 должно быть {@code >= 1} для других должно
			/// {@code -1}
			/// </summary>
			[DataMember]
			public int ServerBoardsCount { get; set; }
			#endregion
		}

		/// <summary>
		/// Only the two certificate counts and TunnelsCount are copied. AllowedLinksCount,
		/// CoordinatorsCount, UsersCount and WorkstationsCount are read but dropped.
		/// </summary>
		[DataContract(Namespace = "http://winncc.lantevan.ru", Name = "NetworkObjectsSection")]
		private class NetworkObjectsContract : LicenseSectionContract
		{
			#region Properties for serialization

			/// <summary>
			/// Свойство, содержащее описание количества разрешенных связей {@code >= -1}
			/// </summary>
			[DataMember]
			public int AllowedLinksCount { get; set; }

			/// <summary>
			/// Свойство, описывающее количество координаторов {@code >= -1}
			/// </summary>
			[DataMember]
			public int CoordinatorsCount { get; set; }

			/// <summary>
			/// Свойство, содержащее описание количества внутренних
			/// пользователей {@code >= -1}
			/// </summary>
			[DataMember]
			public int InnerUsersCertificatesCount { get; set; }

			/// <summary>
			/// Свойство, содержащее количество внешних пользователей {@code >= -1}
			/// </summary>
			[DataMember]
			public int OuterUsersCertificatesCount { get; set; }

			/// <summary>
			/// Свойство, содержащее количество туннелей {@code >= -1}
			/// </summary>
			[DataMember]
			public int TunnelsCount { get; set; }

			/// <summary>
			/// Свойство, описывающее количество пользователей {@code >= -1}
			/// </summary>
			[DataMember]
			public int UsersCount { get; set; }

			/// <summary>
			/// Свойство, содержащее количество рабочих станций {@code >= -1}
			/// </summary>
			[DataMember]
			public int WorkstationsCount { get; set; }

			#endregion
		}

		/// <summary>
		/// Every version is an int except VIPNET_Version, which is a string. All are copied
		/// unchanged.
		/// </summary>
		[DataContract(Namespace = "http://winncc.lantevan.ru", Name = "VersionInfoSection")]
		private class VersionInfoContract : LicenseSectionContract
		{
			#region Properties for serialization

			/// <summary>
			/// Свойство, содержащее версию приложения ViPNet Application Control.
			/// Если версия этого приложения не указано, то свойство
			/// игнорируется
			/// </summary>
			[DataMember]
			public int AppControl_Version { get; set; }

			/// <summary>
			/// Свойство, содержащее версию приложения ViPNet Custom Config Creator.
			/// Если версия этого приложения не указано, то свойство
			/// игнорируется
			/// </summary>
			[DataMember]
			public int CCC_Version { get; set; }

			/// <summary>
			/// Свойство, содержащее версию приложения ViPNet Dispatcher.
			/// Если версия этого приложения не указано, то свойство
			/// игнорируется
			/// </summary>
			[DataMember]
			public int Dispatcher_Version { get; set; }

			/// <summary>
			/// Свойство, содержащее версию приложения ViPNet IP Link (IPLIR).
			/// Если версия этого приложения не указано, то свойство
			/// игнорируется
			/// </summary>
			[DataMember]
			public int IPLIR_Version { get; set; }

			/// <summary>
			/// Свойство, содержащее версию приложения Key and Certificate
			/// Administrator. Если версия этого приложения не указано, то
			/// свойство игнорируется
			/// </summary>
			[DataMember]
			public int KCA_Version { get; set; }

			/// <summary>
			/// Свойство, содержащее версию приложения ViPNet Mail Client.
			/// Если версия этого приложения не указано, то свойство
			/// игнорируется
			/// </summary>
			[DataMember]
			public int MAIL_Version { get; set; }

			/// <summary>
			/// Свойство, содержащее версию приложения Payment Program.
			/// Если версия этого приложения не указано, то свойство
			/// игнорируется
			/// </summary>
			[DataMember]
			public int PaymentProgram_Version { get; set; }

			/// <summary>
			/// Свойство, содержащее версию приложения Server Config
			/// Administrator. Если версия этого приложения не указано, то
			/// свойство игнорируется
			/// </summary>
			[DataMember]
			public int SCONFIG_Version { get; set; }

			/// <summary>
			/// Свойство, содержащее версию приложения VIPNet Client.
			/// Если версия этого приложения не указано, то свойство
			/// игнорируется. Для лицензии PC-1.4.1 значение свойства
			/// должно быть &gt;= (3.1.2.*) .
			/// </summary>
			[DataMember]
			public string VIPNET_Version { get; set; }
			#endregion
		}

		#endregion
	}
}
