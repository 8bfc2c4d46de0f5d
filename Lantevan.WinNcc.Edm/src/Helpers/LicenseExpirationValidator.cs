namespace Lantevan.WinNcc.Edm
{
    using System;
    using System.Linq;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.License;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Edm.Properties;

    /// <summary>
    /// Проверяет сроки действия лицензии и лицензируемых объектов (ролей) по времени сервера.
    /// Дата окончания null означает бессрочную лицензию.
    /// </summary>
    public class LicenseExpirationValidator
    {
        /// <summary>
        /// Источник текущего времени.
        /// </summary>
        private readonly ITimeServer timeServer;

        /// <summary>
        /// Создает проверку сроков действия по заданному источнику времени.
        /// </summary>
        public LicenseExpirationValidator(ITimeServer timeServer)
        {
            this.timeServer = timeServer;
        }

        /// <summary>
        /// Возвращает число дней до окончания действия (отрицательное - после окончания);
        /// для бессрочной лицензии - int.MaxValue.
        /// </summary>
        public int GetDaysToExpire(DateTime? expirationDate)
        {
            return expirationDate.HasValue ? (expirationDate.Value.Date - timeServer.Now.Date).Days : int.MaxValue;
        }

        /// <summary>
        /// Истек ли срок действия: последний день действия - день окончания.
        /// </summary>
        public bool IsLicenseExpired(DateTime? expirationDate)
        {
            return GetDaysToExpire(expirationDate) < 0;
        }

        /// <summary>
        /// Истекает ли срок действия в ближайшие <see cref="LicenseConstants.LicenseNearExpirationDayCount"/> дней.
        /// </summary>
        public bool IsLicenseExpiringSoon(DateTime? expirationDate)
        {
            int days = GetDaysToExpire(expirationDate);
            return days >= 0 && days <= LicenseConstants.LicenseNearExpirationDayCount;
        }

        /// <summary>
        /// Возвращает сообщение об истекшей или истекающей лицензии; пустую строку, если сообщать нечего.
        /// </summary>
        public string CheckLicenseExpiration(DateTime? expirationDate)
        {
            if (IsLicenseExpired(expirationDate))
            {
                return Resources.LicenseExpiredUpdateLicense;
            }

            return IsLicenseExpiringSoon(expirationDate)
                ? string.Format(Resources.LicenseWillExpireIn, GetDaysToExpire(expirationDate))
                : string.Empty;
        }

        /// <summary>
        /// Возвращает сообщение о ролях лицензии с истекшим или истекающим сроком действия
        /// (с их названиями); пустую строку, если таких нет.
        /// </summary>
        public string CheckLicenseObjectsExpiration(LicenseInfo license)
        {
            var roles = license.GetAllRoles().Where(x => x.Role.HasValue && x.LicenseObjectAttributes != null).ToList();
            var expired = roles.Where(x => IsLicenseExpired(x.LicenseObjectAttributes.ExpirationDate)).ToList();
            if (expired.Any())
            {
                return string.Format(Resources.ExpiredLicenseObjectsMessage, string.Join(", ", expired.Select(x => AppliedTaskHelper.GetNameByCode(x.Role.Value))));
            }

            var expiring = roles.Where(x => IsLicenseExpiringSoon(x.LicenseObjectAttributes.ExpirationDate)).ToList();
            return expiring.Any()
                ? string.Format(Resources.LicenseObjectsWillExpireSoon, string.Join(", ", expiring.Select(x => AppliedTaskHelper.GetNameByCode(x.Role.Value))))
                : string.Empty;
        }
    }
}
