/*
 * Raises license warnings at most once per pass through the run hour (hour 0, local time). On each
 * poll, OnMonitoring takes a lock and asks IsTimeToCheck. If it is time, two checks run through
 * LicenseExpirationValidator: one on the licensed objects in the license content, then one on the
 * license's own expiry date. Any non-empty warning text is published as an information event. The
 * hasChecked flag is the only state kept between polls.
 */
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.EntityTranslators;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Server;
using Lantevan.WinNcc.ServiceLocation;
using Unity;
using System;
using System.Collections.Generic;

namespace Lantevan.WinNcc.Communication.Server
{
    public sealed class LicenseMonitoringService : MonitoringService
    {
        #region Constants

        private const int DefaultLicenseMonitoringPollPeriod = 1000;
        #endregion

        #region Fields

        private readonly LicenseExpirationValidator licenseExpirationValidator;

        /// <summary>
        /// Время запуска проверок.
        /// </summary>
        private readonly int hourToRunChecking;

        /// <summary>
        /// Признак выполнения проверок в текущем часе.
        /// </summary>
        private bool hasChecked;

        #endregion

        #region Constructors

        public LicenseMonitoringService(int pollPeriod = DefaultLicenseMonitoringPollPeriod, int terminationTimeout = 10000)
            : base(pollPeriod, terminationTimeout)
        {
            licenseExpirationValidator = new LicenseExpirationValidator(new TimeServer());
            // Hour 0 means checks fire on the first poll between 00:00 and 00:59.
            hourToRunChecking = 0;
        }

        #endregion

        /// <summary>
        /// Процедура слежения за сроком действия лицензии.
        /// </summary>
        protected override void OnMonitoring()
        {
            // Makes the read-and-set of hasChecked and the checks one step, so two overlapping
            // entries cannot both see the flag unset and both send warnings.
            lock (this)
            {
                if (IsTimeToCheck())
                {
                    // Each check sends its own message, so one run can publish two warnings.
                    CheckLicenseObjectsExpiration();
                    CheckLicenseExpiration();
                }
            }
        }

        private static License GetOwnLicense()
        {
            using (IEntityRepository entityRepository = ServiceLocator.Current.Resolve<IEntityRepository>())
            {
                return entityRepository.GetOwnLicense();
            }
        }

        private static DateTime? GetLicenseExpireDateTime()
        {
            using (IEntityRepository entityRepository = ServiceLocator.Current.Resolve<IEntityRepository>())
            {
                return entityRepository.GetOwnLicense().GetExpireDateTime();
            }
        }

        private static void SendMessage(string message)
        {
            IEventsCache eventsCache = ServiceLocator.Current.Resolve<IEventsCache>();

            // The message joins the shared cache, and the pop drains everything queued there, so
            // other pending events go out in the same publish.
            eventsCache.Add(new[] { new InformationData { Message = message, MessageType = MessageType.Information } });
            IEnumerable<BaseEventData> eventsData = eventsCache.PopEventsData();

            SingletonEventPublisher.Instance.RaiseEvents(Guid.Empty, Guid.NewGuid(), eventsData);
        }

        private void CheckLicenseExpiration()
        {
            DateTime? licenseExpireDateTime = GetLicenseExpireDateTime();
            string message = licenseExpirationValidator.CheckLicenseExpiration(licenseExpireDateTime);

            if (!string.IsNullOrEmpty(message))
            {
                SendMessage(message);
            }
        }

        private void CheckLicenseObjectsExpiration()
        {
            License license = GetOwnLicense();
            string message = licenseExpirationValidator.CheckLicenseObjectsExpiration(license.Content);

            if (!string.IsNullOrEmpty(message))
            {
                SendMessage(message);
            }
        }

        private bool IsTimeToCheck()
        {
            // Uses the local clock, not UTC.
            var hour = DateTime.Now.Hour;

            // Any poll outside the run hour rearms the flag.
            if (hour != hourToRunChecking)
            {
                hasChecked = false;
                return false;
            }

            // For example, a 00:00 poll returns true and sets the flag, a 00:01 poll returns
            // false, and a 01:00 poll resets it for the next night.
            var needCheck = !hasChecked;
            hasChecked = true;
            return needCheck;
        }
    }
}
