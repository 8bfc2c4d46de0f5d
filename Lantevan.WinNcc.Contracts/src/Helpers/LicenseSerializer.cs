using System;
using Lantevan.WinNcc.Contracts.License;
using Lantevan.WinNcc.Contracts.License.Sections;

namespace Lantevan.WinNcc.Contracts.Helpers
{
    /// <summary>
    /// Базовый класс сериализаторов лицензии; выбирает сериализатор по формату лицензии.
    /// </summary>
    public abstract class LicenseSerializer
    {
        /// <summary>
        /// Получить сериализатор для указанного формата лицензии.
        /// </summary>
        /// <param name="formatVersion">Формат лицензии</param>
        public static LicenseSerializer GetSerializer(FormatVersion formatVersion)
        {
            switch (formatVersion)
            {
                case FormatVersion.Reg:
                    return new RegLicenseSerializer();
                case FormatVersion.Drametec1:
                    return new DrametecLicenseSerializer();
                case FormatVersion.Drametec2:
                case FormatVersion.DrameTecUnlimited:
                    return new Drametec2LicenseSerializer();
                case FormatVersion.Version3:
                    return new LicenseSerializer3();
                default:
                    throw new ArgumentOutOfRangeException("formatVersion");
            }
        }

        /// <summary>
        /// Получить сериализатор текущего формата лицензии.
        /// </summary>
        public static LicenseSerializer GetActualSerializer()
        {
            return GetSerializer(FormatVersion.Version3);
        }

        /// <summary>
        /// Перевести количество из старых форматов: там наибольшее значение (65535 и больше) означало
        /// отсутствие ограничения для сертификатов пользователей (isCoreRole) и ролей (isInfinity).
        /// </summary>
        protected static LicenseValue GetLicenseValueFromLegacy(int value, bool isCoreRole = false, bool isInfinity = false)
        {
            if (value >= LicenseValue.DefaultUpperBoundValue)
            {
                if (isCoreRole)
                    return LicenseValue.BoundedUnlimited(LicenseValue.LargeUpperBoundValue);
                if (isInfinity)
                    return LicenseValue.Unlimited;
            }

            return LicenseValue.FromInt(value);
        }

        /// <summary>
        /// Старые форматы хранят срок действия ПК StateWatcher в свойствах лицензии: при заданном сроке
        /// роль заводится с этим сроком и без разрешенных копий; количество копий задает затем строка роли.
        /// </summary>
        protected static void AddStateWatcherWithExpirationDate(DateTime? expirationDate, LicenseInfo license)
        {
            if (expirationDate == null)
                return;

            license.SetRoleValue(AppliedTaskNumber.StateWatcher, LicenseValue.Forbidden,
                new LicenseObjectAttributes { ExpirationDate = expirationDate });
        }

        /// <summary>
        /// Привести текст лицензии к виду, по которому вычисляется имитовставка.
        /// </summary>
        public abstract string ClearLicenseContent(string xml);

        /// <summary>
        /// Десериализовать лицензию из XML.
        /// </summary>
        public abstract LicenseInfo FromXml(int? id, string xml, byte[] changeStamp);

        /// <summary>
        /// Сериализовать лицензию в XML.
        /// </summary>
        public abstract string ToXml(LicenseInfo license);
    }
}
