namespace Lantevan.WinNcc.Contracts
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using Lantevan.WinNcc.Contracts.License.Enumerations;
    using Lantevan.WinNcc.Contracts.License.Sections;


    using System.Reflection;

    /// <summary>
	/// Представляет информацию о лицензии.
	/// </summary>
	public class LicenseInfo
	{
        /// <summary>
        /// Номер сети для простой лицензии.
        /// </summary>
        public const int MainNetworkNumberForSimpleLicense = -1;

        /// <summary>
		/// Конструктор для создания лицензии только с номером сети.
        /// </summary>
        /// <param name="version">Версия.</param>
		public LicenseInfo(LicenseVersion version)
            : this(
                version, 
                new NetworkInformationSection(
                    0, 0, null, null, 0, 0, 
                    2, null,
                    BrandType.ViPNet, LicenseNetworkType.Custom), 
                null, null, null, null, null, null)
		{
		}

        /// <summary>
        /// Коснтруктор для создания лицензии с секциями.
        /// </summary>
        /// <param name="version">Версия.</param>
        /// <param name="networkInformation">Информация с лицензии.</param>
        /// <param name="versionInfo">Информация о версии.</param>
        /// <param name="applicationTaskRegistration">Информация о регистрации прикладных задач.</param>
        /// <param name="appTaskRegistrationAttributes">Атрибуты регистрации прикладных задач.</param>
        /// <param name="contacts">Контакты.</param>
        /// <param name="licenseProperties">Свойства.</param>
        /// <param name="networkObjects">Сетевые объекты.</param>
		public LicenseInfo(
            LicenseVersion version,
            NetworkInformationSection networkInformation,
            VersionInfoSection versionInfo = null,
            ApplicationTaskRegistrationSection applicationTaskRegistration = null,
            AppTaskRegistrationAttributesSection appTaskRegistrationAttributes = null,
            ContactInformationSection contacts = null,
            LicensePropertiesSection licenseProperties = null,
            NetworkObjectsSection networkObjects = null)
		{
		    // Missing sections become empty ones, so no section property is null after
		    // construction. Clone, GetAllSections and the other members rely on this.
		    this.VersionInfo = versionInfo ?? new VersionInfoSection();
            this.ApplicationTaskRegistration = applicationTaskRegistration ?? new ApplicationTaskRegistrationSection();
            this.AppTaskRegistrationAttributes = appTaskRegistrationAttributes ?? new AppTaskRegistrationAttributesSection();
            this.Contacts = contacts ?? new ContactInformationSection();
            this.LicenseProperties = licenseProperties ?? new LicensePropertiesSection();
            this.NetworkObjects = networkObjects ?? new NetworkObjectsSection();
		    this.NetworkInformation = networkInformation ?? new NetworkInformationSection();
            this.Version = version;
		}

        /// <summary>
        /// Секция регистрации прикладных задач.
        /// </summary>
        public ApplicationTaskRegistrationSection ApplicationTaskRegistration { get; private set; }

        /// <summary>
        /// Секция с атрибутами регистрации прикладных задач.
        /// </summary>
        public AppTaskRegistrationAttributesSection AppTaskRegistrationAttributes { get; private set; }

        /// <summary>
        /// Хэш последнего применения лицензии.
        /// </summary>
        public byte[] ChangeStamp { get; set; }

        /// <summary>
        /// Контактная информация.
        /// </summary>
        public ContactInformationSection Contacts { get; private set; }

        /// <summary>
		/// Id лицензии.
		/// </summary>
		public int? Id { get; set; }

        /// <summary>
        /// Свойства.
        /// </summary>
        public LicensePropertiesSection LicenseProperties { get; private set; }

        /// <summary>
        /// Информация о лицензии.
        /// </summary>
        public NetworkInformationSection NetworkInformation { get; private set; }

        /// <summary>
        /// Секция со списком сетевых объектов.
        /// </summary>
        public NetworkObjectsSection NetworkObjects { get; private set; }

        /// <summary>
        /// Версия.
        /// </summary>
        public LicenseVersion Version { get; set; }

        /// <summary>
        /// Секция с информацией о версии.
        /// </summary>
        public VersionInfoSection VersionInfo { get; private set; }

        public static LicenseInfo operator +(LicenseInfo left, LicenseInfo right)
        {
            return DoOperation(left, right, (x, y) => x + y);
        }

        /// <summary>
        /// Like Equals, this compares by Id, not by content. Use IsTheSame to compare values.
        /// </summary>
        public static bool operator ==(LicenseInfo a, LicenseInfo b)
        {
            // Если одинаковые ссылки, то true.
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            // Если один Null, а другой нет, то false.
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return false;
            }

            return a.Equals(b);
        }

        public static bool operator !=(LicenseInfo a, LicenseInfo b)
        {
            return !(a == b);
        }

        public static LicenseInfo operator -(LicenseInfo left, LicenseInfo right)
        {
            return DoOperation(left, right, (x, y) => x - y);
        }

        /// <summary>
        /// Приводит значение к приемлемому для передачи в лицензию, если распределяемые параметры превышены.
        /// </summary>
        public void AlignDistributedValues()
        {
            foreach (var property in this.GetChangableProperties())
            {
                // Values above 65535 are cut to 65535 unless the property allows large values. For
                // example, 70000 becomes 65535, while 65535 stays.
                if (!property.AllowLargeValues && property.Value > 65535)
                {
                    property.Value = (LicenseValue)65535;
                }
            }
        }

        /// <summary>
        /// Клонирует информацию о лицензии.
        /// </summary>
        /// <returns>Клон информации о лицензии.</returns>
        public LicenseInfo Clone()
        {
            // Every section is replaced by its own clone, so edits to the clone do not reach this
            // licence. ChangeStamp is the same array reference in both.
            var clone = new LicenseInfo(this.Version)
            {
                Id = this.Id,
                ChangeStamp = this.ChangeStamp,
                ApplicationTaskRegistration = (ApplicationTaskRegistrationSection)this.ApplicationTaskRegistration.Clone(),
                AppTaskRegistrationAttributes = (AppTaskRegistrationAttributesSection)this.AppTaskRegistrationAttributes.Clone(),
                Contacts = (ContactInformationSection)this.Contacts.Clone(),
                LicenseProperties = (LicensePropertiesSection)this.LicenseProperties.Clone(),
                NetworkInformation = (NetworkInformationSection)this.NetworkInformation.Clone(),
                NetworkObjects = (NetworkObjectsSection)this.NetworkObjects.Clone(),
                VersionInfo = (VersionInfoSection)this.VersionInfo.Clone()
            };

            return clone;
        }

        /// <summary>
        /// Проверяет лицензию на наличие отрицательных распределяемых параметров.
        /// </summary>
        public bool ContainsNegativeProperties()
        {
            // Only changeable properties are checked, so negative values elsewhere are ignored.
            return this.GetChangableProperties().Any(x => x.IsNegative);
        }

        /// <summary>
        /// Задает весь набор свойств, которые можно изменить заданными значениями из лицензии, переданной в качестве параметра. 
        /// В случае если свойство не найдено, ему устанавливается значение по умолчанию: 0.
        /// </summary>
        /// <param name="sourceLicense">Лицензия, из которой необходимо взять значения свойств.</param>
        public void CopyData(LicenseInfo sourceLicense)
        {
            var propertiesForCopy = this.GetChangableProperties();
            foreach (var property in propertiesForCopy)
            {
                // The match is tried by type first and by licence object id second. Without either
                // match the target drops to 0, not to its previous value.
                var sourceProperty = sourceLicense.GetPropertyWithSameType(property) ??
                                     sourceLicense.GetPropertyWithSameLicenseObjectId(property);
                if (sourceProperty == null)
                {
                    ResetPropertyValue(property);
                    continue;
                }

                var value = sourceProperty.Value.Value;
                var forbidden = sourceProperty.Value.IsForbidden;
                var unlimited = sourceProperty.Value.IsUnlimited;
                // The value is rebuilt with the target's ValueType, but the source's number,
                // unlimited flag and forbidden flag are used.
                property.Value = LicenseValue.Create(property.ValueType, value, unlimited, forbidden);
            }
        }

        /// <summary>
		/// Создает роль из всех данных, переданных в лицензию.
		/// </summary>
		/// <param name="role">Роль.</param>
		/// <param name="licenseValue">Значение кол-ва копий.</param>
		/// <param name="licenseObjectVersion">Версия.</param>
		/// <param name="attributes">Атрибуты объекта лицензирования.</param>
        public void CreateRoleWithProperties(AppliedTaskNumber role, LicenseValue licenseValue, string licenseObjectVersion, LicenseObjectAttributes attributes)
		{
            // A new property is created here, where SetRoleValueAndVersion looks up an existing
            // one.
            var property = this.ApplicationTaskRegistration.CreateLicenseProperty(role, attributes);
            this.ApplicationTaskRegistration.SetValue(property, licenseValue);
            this.ApplicationTaskRegistration.SetVersion(property, licenseObjectVersion);
		}

        /// <summary>
        /// Удаляет роль из лицензии,
        /// <para>если нет ни одного вхождения роли в проверяемой лицензии или главной лицензии.</para>
        /// </summary>
        /// <param name="general">Общая лицензия.</param>
        /// <returns>Список ролей, которые не вошли в лицензию.</returns>
        public IEnumerable<AppliedTaskNumber> DeleteRoleFromLicenseIfNotExistsInGeneralLicense(LicenseInfo general)
        {
            // This is a lazy iterator: no property is zeroed until the caller enumerates the
            // result. Enumerating a second time yields nothing for roles that were already zeroed,
            // because they are now 0.
            if (general == null)
            {
                yield break;
            }

            foreach (var property in this.ApplicationTaskRegistration.GetAllProperties())
            {
                var generalProperty = general.GetPropertyWithSameType(property);
                // A role is kept if it is unlimited, already 0, or non-zero in the general
                // licence. A role missing from the general licence is zeroed.
                if (property.Value.IsUnlimited || property.IntValue == 0 || (generalProperty != null && generalProperty.IntValue != 0))
                {
                    continue;
                }

                property.Value = 0;
                yield return property.Role.Value;
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as LicenseInfo;
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (ReferenceEquals(other, null))
            {
                return false;
            }

            // Equality rests only on Id. Two licences without an Id are equal only when they are
            // the same reference.
            return this.Id != null && other.Id != null && this.Id == other.Id;
        }

        /// <summary>
        /// Возвращает список всех свойств в секции регистрации прикладных задач.
        /// </summary>
        /// <returns>Список всех свойств.</returns>
        public IEnumerable<LicenseProperty> GetAllRoles()
        {
            return this.ApplicationTaskRegistration.GetAllProperties();
        }

        /// <summary>
        /// Возвращает список всех секций лицензии.
        /// </summary>
        /// <returns>Список всех секций лицензии.</returns>
        public IEnumerable<LicenseSection> GetAllSections()
        {
            // The order matters: lookups that scan sections return the first match in this order.
            return new LicenseSection[]
            {
                this.VersionInfo,
                this.ApplicationTaskRegistration,
                this.AppTaskRegistrationAttributes,
                this.Contacts,
                this.LicenseProperties,
                this.NetworkObjects,
                this.NetworkInformation
            };
        }

        /// <summary>
        /// Возвращает все свойства, которые можно изменить.
        /// </summary>
        /// <returns>Список свойств.</returns>
        public IEnumerable<LicenseProperty> GetChangableProperties()
        {
            // This is a lazy concatenation that is re-evaluated on each enumeration. It covers
            // only network objects and both role sections.
            return this.NetworkObjects.GetAllProperties()
                .Concat(this.ApplicationTaskRegistration.GetAllProperties())
                .Concat(this.AppTaskRegistrationAttributes.GetAllProperties());
        }

        /// <summary>
        /// Возвращает список прикладных задач с измененным значением.
        /// </summary>
        /// <param name="otherLicense">Другая лицензия.</param>
        /// <returns>Список приложных задач с измененным значением.</returns>
        public IEnumerable<AppliedTaskNumber> GetChangedRoles(LicenseInfo otherLicense)
        {
            var currentRoles = this.ApplicationTaskRegistration.RoleLicenseCount;
            var otherRoles = otherLicense.ApplicationTaskRegistration.RoleLicenseCount;

            // Entries are compared with ==. An entry with no equal counterpart on the other side
            // contributes its task number, and Union merges numbers that appear on both sides.
            var addedRoles = currentRoles
                    .Where(c => !otherRoles.Any(o => o == c))
                    .Select(x => x.AppliedTaskNumber);
            var removedRoles = otherRoles
                    .Where(o => !currentRoles.Any(c => c == o))
                    .Select(x => x.AppliedTaskNumber);

            return addedRoles.Union(removedRoles).Distinct();
		}

        public override int GetHashCode()
        {
            // A null Id hashes to 0. Changing Id after the licence is put in a hash-based
            // collection makes it unfindable there.
            return this.Id.GetHashCode();
        }

        /// <summary>
        /// Возвращает максимально возможное к-во пользовательских сертификатов.
        /// </summary>
        /// <returns>К-во пользовательских сертификатов.</returns>
        public int GetMaximumCountOfUserCertificates()
        {
            const int MaximumValue = 999999999;

            // Either unlimited count makes the total 999999999 without adding the two counts.
            if (this.IsUnlimitedUsersCertificates())
            {
                return MaximumValue;
            }

            var outerUserCertificatesCount = this.NetworkObjects.OuterUsersCertificatesCount.IntValue;
            var innerUserCertificateCount = this.NetworkObjects.InnerUsersCertificatesCount.IntValue;
            // A forbidden count adds nothing. For example, outer 10 with a forbidden inner 5 gives
            // 10.
            if (this.NetworkObjects.OuterUsersCertificatesCount.IsForbidden)
            {
                outerUserCertificatesCount = 0;
            }

            if (this.NetworkObjects.InnerUsersCertificatesCount.IsForbidden)
            {
                innerUserCertificateCount = 0;
            }

            return outerUserCertificatesCount + innerUserCertificateCount;
        }

        public LicenseInfo GetMinimum(LicenseInfo license)
        {
            return DoOperation(this, license, (x, y) => x.GetMinimum(y));
        }

        /// <summary>
        /// Возвращает свойство, соответствующее строке лицензии.
        /// </summary>
        /// <param name="lineNumber">Номер строки.</param>
        /// <returns>Свойство лицензии.</returns>
        public LicenseProperty GetPropertyByLine(int lineNumber)
        {
            var allProperty = this.GetAllSections().SelectMany(x => x.GetAllProperties());
            // SingleOrDefault throws if two properties share the line number. It returns null when
            // none matches. Properties without a line number never match.
            var result = allProperty.SingleOrDefault(x => x.LineNumber.HasValue && x.LineNumber == lineNumber);
            return result;
        }

        /// <summary>
        /// Возвращает свойство, имеющее то же имя и роль.
        /// </summary>
        /// <param name="property">Свойство.</param>
        /// <returns>Свойство.</returns>
        public LicenseProperty GetPropertyWithSameType(LicenseProperty property)
        {
            // The first section that has a same-type property wins, and null means no section has
            // one.
            foreach (var licenseSection in this.GetAllSections())
            {
                var propertyWitsSameType = licenseSection.GetPropertyWithSameType(property);
                if (propertyWitsSameType != null)
                {
                    return propertyWitsSameType;
                }
            }

            return null;
        }

        public RoleLicenseInfo GetRoleLicenseInfoFor(AppliedTaskNumber appliedTaskNumber, LicenseObjectAttributes attributes)
        {
            return this.ApplicationTaskRegistration.GetRoleLicenseInfo(appliedTaskNumber, attributes);
        }

        /// <summary>
        /// Возвращает версию ViPNet в виде double, 
        /// <para>-1 в случае невалидных данных.</para>
        /// </summary>
        /// <returns>Версия ViPNet.</returns>
        public double GetVipnetVersion()
        {
            double vipnetVersion;
            // The invariant culture makes "4.2" parse as 4.2 under any locale. Null, empty or
            // "4.2.1" text gives -1.
            if (double.TryParse(this.VersionInfo.VIPNET_Version, NumberStyles.Float, CultureInfo.InvariantCulture, out vipnetVersion))
            {
                return vipnetVersion;
            }

            return -1;
        }

        public bool HasPolicyManagerLicense()
        {
            return this.ApplicationTaskRegistration.HasPolicyManagerLicense();
        }

        /// <summary>
        /// Проверяет наличие сертификатов в лицензии.
        /// </summary>
        /// <returns>Если есть хотя бы 1, то true, в противном случае false.</returns>
        public bool HasSomeCertificates()
        {
            return this.NetworkObjects.IsInnerUsersCertificatesCountUnlimited ||
                   this.NetworkObjects.IsOuterUsersCertificatesUnlimited ||
                   this.NetworkObjects.InnerUsersCertificatesCount.IntValue > 0 ||
                   this.NetworkObjects.OuterUsersCertificatesCount.IntValue > 0;
        }

        /// <summary>
        /// Проверка, зависимая ли это лицензия.
        /// </summary>
        /// <returns>True - если зависимая, False - если независимая.</returns>
        public bool IsDependant()
        {
            // A dependant licence is non-simple and its network number differs from the main
            // network number, which is the exact complement of IsMain among non-simple licences.
            return !this.IsSimple() && !(this.NetworkInformation.NetworkNumber == this.NetworkInformation.MainNetworkNumber);
        }

        public bool IsLicenseNetworkNumber(int networkNumber)
        {
            return this.NetworkInformation.NetworkNumber == networkNumber;
        }

        public bool IsLicenseNotDistributed()
        {
            // This is true for a licence with no role entries at all.
            return this.ApplicationTaskRegistration.RoleLicenseCount.All(t => t.MaxInstallations == 0);
        }

        /// <summary>
        /// Проверка, является ли эта лицензия главной.
        /// </summary>
        /// <returns>True - если является, False - если не является.</returns>
        public bool IsMain()
        {
            return !this.IsSimple() && this.NetworkInformation.MainNetworkNumber == this.NetworkInformation.NetworkNumber;
        }

        public bool IsRoleAllowed(LicenseProperty role)
        {
            // SingleOrDefault throws if two properties share the role and attributes. An unknown
            // role counts as not allowed.
            var property = this.ApplicationTaskRegistration.GetAllProperties().SingleOrDefault(x =>
                x.Role == role.Role && x.LicenseObjectAttributes == role.LicenseObjectAttributes);
            return property != null && property.IntValue > 0;
        }

        /// <summary>
        /// Проверка, является ли лицензия простой.
        /// </summary>
        /// <returns>True - если простая, False - если сложная.</returns>
        public bool IsSimple()
        {
            // Values below 1, including MainNetworkNumberForSimpleLicense (-1) and 0, mark a
            // simple licence. Every licence is exactly one of simple, main or dependant.
            return this.NetworkInformation.MainNetworkNumber < 1;
        }

        /// <summary>
        /// Проверяет равенство значений с другой лицензией.
        /// </summary>
        /// <param name="licenseInfo">Лицензия для сравнения.</param>
        /// <returns>True - если равны, False - если нет.</returns>
        public bool IsTheSame(LicenseInfo licenseInfo)
        {
            var properties = this.GetChangableProperties();
            foreach (var licenseProperty in properties)
            {
                // Every changeable property here must have a same-type counterpart in licenseInfo.
                // The check is one-way, so extra properties in licenseInfo do not make the result
                // false.
                if (!licenseInfo.GetPropertyWithSameType(licenseProperty).Equals(licenseProperty))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Проверяет неограченное кол-во пользовательских ключей.
        /// </summary>
        /// <returns>True - неограниченно, false - ограниченно.</returns>
        public bool IsUnlimitedUsersCertificates()
        {
            return this.NetworkObjects.IsOuterUsersCertificatesUnlimited || this.NetworkObjects.IsInnerUsersCertificatesCountUnlimited;
        }

        /// <summary>
        /// Возвращает, является ли версия ViPNet меньше версии текущей сборки.
        /// </summary>
        /// <returns>Меньше или нет.</returns>
        public bool IsVipNetVersionLessThanAssemblyVersion()
        {
            // The Version constructor throws if VIPNET_Version is null or not a dotted version
            // string.
            var vipnetVersion = new Version(this.VersionInfo.VIPNET_Version);
            var assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
            // Only the assembly's Major.Minor is compared. With assembly version 4.2.x.x, "4.1"
            // gives true, while "4.2" and "4.2.1" give false.
            return vipnetVersion < new Version(assemblyVersion.Major, assemblyVersion.Minor);
        }

        /// <summary>
        /// Устанавливает всем свойствам лицензии, которые можно изменить, 
        /// <para>соответствующие значения, которые содержатся в лицензии, переданной в качестве параметра, </para>
        /// кроме флагов, которые задают отсутствие лимитов.
        /// </summary>
        /// <param name="sourceLicense">Лицензия, значения из которой необходимо задать указанным свойствам.</param>
        public void ResetUnlimitedFlag(LicenseInfo sourceLicense)
        {
            var allProperties = this.GetChangableProperties();
            foreach (var property in allProperties)
            {
                // Unlike CopyData, a property with no source counterpart is left untouched.
                var sourceProperty = sourceLicense.GetPropertyWithSameType(property) ??
                                     sourceLicense.GetPropertyWithSameLicenseObjectId(property);
                if (sourceProperty == null)
                {
                    continue;
                }

                // Only the unlimited flag is cleared. The target keeps its own number and
                // forbidden flag, and the source's number is not used.
                if (!sourceProperty.Value.IsUnlimited)
                {
                    property.Value = LicenseValue.Create(
                        property.ValueType, property.Value.Value, false, property.IsForbidden);
                }
            }
        }

        /// <summary>
        /// Сбрасывает свойства на максимально возможный лимит, если они бесконечны и запрещено бесконечное распределение.
        /// <para>То же касается и распределяемых параметров.</para>
        /// </summary>
        public void ResetUnlimitedPropertyIfNotAllowed()
        {
            var allProperties = this.GetChangableProperties();
            foreach (var property in allProperties)
            {
                // The unlimited flag is dropped while the stored number is kept. No cap is applied
                // here, because AlignDistributedValues does the capping.
                if (property.Value.IsUnlimited && !property.AllowLargeValues)
                {
                    property.Value = LicenseValue.Create(
                        property.ValueType, property.Value.Value, false, property.IsForbidden);
                }
            }
        }

        /// <summary>
        /// Задает указанное значение для свойства, соответствующего строке лицензии.
        /// </summary>
        /// <param name="lineNumber">Номер строки.</param>
        /// <param name="value">Значение.</param>
        public void SetPropertyByLine(int lineNumber, LicenseValue value)
        {
            // An unknown line number is ignored silently. Duplicate line numbers throw inside
            // GetPropertyByLine.
            var prop = this.GetPropertyByLine(lineNumber);
            if (prop == null)
            {
                return;
            }

            prop.Value = value;
        }

        public void SetRoleValue(AppliedTaskNumber role, LicenseValue value, LicenseObjectAttributes attributes = null)
        {
            var property = this.ApplicationTaskRegistration.GetLicenseProperty(role, attributes);
            this.ApplicationTaskRegistration.SetValue(property, value);
        }

        /// <summary>
        /// Задает значение для роли с привязкой к версии.
        /// </summary>
		/// <param name="role">Роль.</param>
		/// <param name="licenseValue">Значение кол-ва копий.</param>
		/// <param name="licenseObjectVersion">Версия.</param>
		/// <param name="attributes">Атрибуты объекта лицензирования.</param>
		public void SetRoleValueAndVersion(AppliedTaskNumber role, LicenseValue licenseValue, string licenseObjectVersion, LicenseObjectAttributes attributes)
        {
            var property = this.ApplicationTaskRegistration.GetLicenseProperty(role, attributes);
            this.ApplicationTaskRegistration.SetValue(property, licenseValue);
            this.ApplicationTaskRegistration.SetVersion(property, licenseObjectVersion);
		}

        /// <summary>
        /// Устанавливаем дату окончания пробного периода для watcher-а, 
        /// <para>если лицензия пришла управляющая и пробный период не истек.</para>
        /// </summary>
        public void SetStateWatcherForRegFile()
        {
            // Only registry-file licences carry the watcher date.
            if (this.Version != LicenseVersion.Reg)
            {
                return;
            }

            // The first StateWatcher entry with an expiration date is used. Without one, null is
            // passed, which clears the stored date.
            var watcher = this.ApplicationTaskRegistration.RoleLicenseCount.FirstOrDefault(
                x => x.AppliedTaskNumber == AppliedTaskNumber.StateWatcher && x.LicenseObjectAttributes.ExpirationDate.HasValue);
            this.LicenseProperties.SetStateWatcherExpirationDateForRe(watcher == null ? (DateTime?)null : watcher.LicenseObjectAttributes.ExpirationDate);
		}

        /// <summary>
        /// Получает словарь для изменения значения работника.
        /// </summary>
        /// <param name="values">Значения, которые нужно изменить.</param>
        public void SetRoleValues(Dictionary<Int32, RoleLicenseInfo> values)
        {
            var comparer = new RoleLicenseInfoComparer();
            
            // The keys are built with a count of 0, so an existing property is found only if
            // RoleLicenseInfoComparer treats that key as equal to the incoming value. ToDictionary
            // throws if two properties produce equal keys.
            var properties = this.ApplicationTaskRegistration.GetAllProperties()
                .ToDictionary(
                x => new RoleLicenseInfo(x.Role.Value, 0, x.LicenseObjectAttributes), 
                x => x,
                comparer);

            // The dictionary's Int32 keys are ignored, and only the values are applied. Entries
            // with no matching property create a new one.
            foreach (var value in values.Values)
            {
                LicenseProperty property;
                if (!properties.TryGetValue(value, out property))
                {
                    property = this.ApplicationTaskRegistration.CreateProperty(
                        value.AppliedTaskNumber, value.LicenseObjectAttributes);
                }

                this.ApplicationTaskRegistration.SetValue(property, value.MaxInstallations);
            }
        }

	    /// <summary>
	    /// Both licences must be non-null and of the same Version. The result starts as a clone of
	    /// left, so sections outside the changeable ones keep left's data. Only the Value of each
	    /// operation result is copied back.
	    /// </summary>
	    private static LicenseInfo DoOperation(
            LicenseInfo left, 
            LicenseInfo right, 
            Func<LicenseProperty, LicenseProperty, LicenseProperty> operation)
        {
            if (left.Version != right.Version)
            {
                throw new ArgumentException("Cannot operate under licenses with different versions");
            }

            var result = left.Clone();
            var comparer = new LicensePropertyEqualityComparer();
            // Properties are grouped by the comparer's hash code, and IsSameTypeAs then picks the
            // real match inside each bucket, so hash collisions between different properties do no
            // harm.
            var leftSectionsLookup = left.GetAllSections().SelectMany(x => x.GetAllProperties())
                .ToLookup(comparer.GetHashCode, x => x);
            var rightSectionsLookup = right.GetAllSections().SelectMany(x => x.GetAllProperties())
                .ToLookup(comparer.GetHashCode, x => x);

            var results = result.GetChangableProperties();
            foreach (var property in results)
            {
                var leftProperty = leftSectionsLookup[comparer.GetHashCode(property)].FirstOrDefault(x => x.IsSameTypeAs(property));
                var rightProperty = rightSectionsLookup[comparer.GetHashCode(property)].FirstOrDefault(x => x.IsSameTypeAs(property));

                // A property missing from right acts as a zero-valued copy of left's. For example,
                // left 5 with right absent gives 5 for both + and -, and the minimum of 5 and 0
                // for GetMinimum.
                rightProperty = PrepareIfPropertyIsNull(rightProperty, leftProperty);

                var propertyOperationResult = operation(leftProperty, rightProperty);
                property.Value = propertyOperationResult.Value;
            }

            return result;
        }

        /// <summary>
        /// Подготавливает свойство перед использованием.
        /// </summary>
        /// <param name="propertyForCheck">Проверяемое свойство.</param>
        /// <param name="propertyForClone">Свойство для клонирования, если создается новое свойство.</param>
        /// <returns>Свойство.</returns>
        private static LicenseProperty PrepareIfPropertyIsNull(LicenseProperty propertyForCheck, LicenseProperty propertyForClone)
        {
            if (propertyForCheck == null)
            {
                // The property is cloned before zeroing so that left's own property keeps its
                // value.
                propertyForCheck = propertyForClone.Clone();
                ResetPropertyValue(propertyForCheck);
            }

            return propertyForCheck;
        }

        private static void ResetPropertyValue(LicenseProperty property)
        {
            property.Value = 0;
        }

        /// <summary>
        /// This is the fallback match by licence object id. It also returns the first match in
        /// section order, or null.
        /// </summary>
        private LicenseProperty GetPropertyWithSameLicenseObjectId(LicenseProperty property)
        {
            foreach (var licenseSection in this.GetAllSections())
            {
                var propertyWitsSameType = licenseSection.GetPropertyByLicenseObjectId(property);
                if (propertyWitsSameType != null)
                {
                    return propertyWitsSameType;
                }
            }

            return null;
        }
    }
}
