/*
 * Stores the license as an XML string together with a message authentication code, and rebuilds a
 * LicenseInfo only after that code has been checked. The Content getter picks a serializer by the
 * stored FormatVersion and throws if the XML and the Mac disagree. The Content setter checks the
 * network number, works out LicenseType, writes XML with the actual serializer and recomputes Mac.
 * It also asks a trusted network to rebuild its export. UpdateContentFormatIfNeeded chains the
 * getter into the setter, so older-format content is rewritten as Version3. Enum properties are
 * kept in int fields.
 */
using System;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Helpers;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm.EventDataManagement;
using Lantevan.WinNcc.Exceptions;
using LicenseFormatVersion = Lantevan.WinNcc.Contracts.License.FormatVersion;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Лицензия
    /// </summary>
    public class License : DomainObject, INccEntity2
    {
        /// <summary>
        /// Создает лицензию и привязывает её к сети
        /// </summary>
        /// <param name="network"></param>
        public License(Network network)
            : this()
        {
            // With a network, the license registers itself in it through AddLicense; with null it
            // stays unbound.
            Network = network;
            if (Network != null)
            {
                Network.AddLicense(this);
            }
            // New licenses start as Version3, so the getter later picks the serializer for that
            // format.
            FormatVersion = LicenseFormatVersion.Version3;
        }

        /// <summary>
        /// Защищённый конструктор
        /// </summary>
        protected internal License()
        {
            // The public constructor chains here through this(), so both ways of creating a
            // license get an EntityStateEntry.
            EntityStateEntry = new EntityStateEntry();
        }

        /// <summary>
        /// Получить содержимое лицензии
        /// </summary>
        public virtual LicenseInfo Content
        {
            get
            {
                // The serializer is chosen by the stored format, so XML written in an older format
                // is read by the matching serializer.
                var serializer = LicenseSerializer.GetSerializer(FormatVersion);

                // The Mac check runs before the null test. Null content with a null Mac passes and
                // the getter returns null. Content without a Mac, or a Mac without content, throws
                // LicenseException.
                if (!IsLicenseConsistentWithMac(serializer, content, Mac))
                {
                    throw new LicenseException(Properties.Resources.LicenseIsCorrupted);
                }
                if (content == null)
                {
                    return null;
                }
                // The Version parsed from the XML is replaced by the value kept in the
                // LicenseVersion field.
                var result = serializer.FromXml(Id, content, ChangeStamp);
                result.Version = LicenseVersion;
                return result;
            }
            set
            {
                if (value == null)
                {
                    throw new BusinessRuleException(Properties.Resources.LicenseContentCannotBeNull);
                }
                // Simple licenses skip this check. Any other license must carry the number of the
                // network it is attached to.
                if (Network != null && !value.IsSimple() && !value.IsLicenseNetworkNumber(Network.Number))
                {
                    throw new BusinessRuleException(Properties.Resources.TryToLoadLicenseForOtherNetwork);
                }

                // The order of the checks decides the type: no network gives General, then
                // IsSimple gives OwnSimple before IsMain is tried, and anything else is Dependent.
                if (Network == null)
                {
                    LicenseType = LicenseType.General;
                }
                else if (value.IsSimple())
                {
                    LicenseType = LicenseType.OwnSimple;
                }
                else if (value.IsMain())
                {
                    LicenseType = LicenseType.OwnMain;
                }
                else
                {
                    LicenseType = LicenseType.Dependent;
                }

                LicenseVersion = value.Version;
                // Every assignment resets the format to Version3, whatever format the content had
                // before.
                FormatVersion = LicenseFormatVersion.Version3;

                var xml = LicenseSerializer.GetActualSerializer().ToXml(value);
                content = xml;
                // The Mac is computed from the XML as written. The getter compares it with a hash
                // of ClearLicenseContent applied to the same XML.
                Mac = CalculateMac(xml);

                // Only trusted networks have their export status changed when the license content
                // changes.
                if (Network != null && Network.IsTrusted)
                {
                    Network.ChangeExportStatusToRequireCreating();
                }
            }
        }

        /// <summary>
        /// Набор конечных объектов (свойства и связи), включённых в состав документа с лицензией.
        /// </summary>
        public virtual EntityStateEntry EntityStateEntry { get; protected set; }

        /// <summary>
        /// Формат лицензии.
        /// </summary>
        public virtual LicenseFormatVersion FormatVersion
        {
            get { return (LicenseFormatVersion)formatVersion; }
            set { formatVersion = (int)value; }
        }

        /// <summary>
        /// Тип лицензии.
        /// </summary>
        public virtual LicenseType LicenseType
        {
            get { return (LicenseType)licenseType; }
            protected set { licenseType = (int)value; }
        }

        /// <summary>
        /// Получить версию лицензии.
        /// </summary>
        public virtual LicenseVersion LicenseVersion
        {
            get { return (LicenseVersion)licenseVersion; }
            set { licenseVersion = (int)value; }
        }

        /// <summary>
        /// Получить сеть, для которой предназначена лицензия 
        /// </summary>
        public virtual Network Network { get; protected set; }

        /// <summary>
        /// Код аутентификации сообщения (Message Authentication Code)
        /// </summary>
        protected internal virtual byte[] Mac { get; protected set; }

        /// <summary>
        /// These are the backing fields for content and for the three enum-valued properties, which
        /// are stored as ints.
        /// </summary>
        private string content;
        private int formatVersion;
        private int licenseType;
        private int licenseVersion;

        /// <summary>
        /// Получить установленную на лицензии дату окончания её использования
        /// </summary>
        public virtual DateTime? GetExpireDateTime()
        {
            // This goes through the Content getter, so a Mac mismatch throws LicenseException here
            // as well.
            return Content.LicenseProperties.TerminationDate;
        }

        /// <summary>
        /// Обновляет формат лицензии при необходимости 
        /// </summary>
        /// <remarks>
        /// Дополняет лицензию поддержкой узлов с полиморфизмом и 
        /// опциями, формат идентификатора и агрегации
        /// </remarks>
        public virtual void UpdateContentFormatIfNeeded()
        {
            if (FormatVersion < LicenseFormatVersion.Version3)
            {
                // Reading through the old-format serializer and assigning the result back
                // re-serializes the content, sets Version3 and recomputes the Mac.
                Content = Content;
            }
        }

        #region Helper methods

        private byte[] CalculateMac(string xml)
        {
            // Null XML gives a null Mac, which IsLicenseConsistentWithMac accepts as a match for
            // empty content.
            return xml == null ? null : HashProvider.CalculateImito(xml);
        }

        private bool IsLicenseConsistentWithMac(LicenseSerializer serializer, string xml, byte[] mac)
        {
            // Both null counts as consistent, and a non-null Mac with null XML does not. Otherwise
            // the Mac must equal the hash of the cleaned text byte for byte.
            if (mac == null)
            {
                return xml == null;
            }
            if (xml == null)
            {
                return false;
            }
            var cleanLicenseText = serializer.ClearLicenseContent(xml);
            return mac.SequenceEqual(HashProvider.CalculateImito(cleanLicenseText));
        }

        #endregion
    }
}
