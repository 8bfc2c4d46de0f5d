/*
 * Turns licensed objects that map to applied task roles into role values on the license info, each
 * with an installation count capped at 65535 and optional attributes. Every object must pass three
 * filters (version, type tag, available role) before its properties are read, and SetRoleValue
 * then picks the versioned or the unversioned setter.
 */
using System;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Licensing;
using Lantevan.WinNcc.Contracts.License.Sections;

namespace Lantevan.WinNcc.Licensing
{
    /// <summary>
    /// Представляет процессор, выполняющий обработку объектов лицензии, отображающих регистрационные атрибуты прикладных задач.
    /// </summary>
    public class AppliedTaskRegistrationObjectsProcessor : LicenseProcessor
    {
        /// <summary>
        ///Выполняет обработку контекста лицензии, извлекает лицензированные объекты и читает их свойства.
        /// </summary>
        /// <param name="context">
        /// Контекст лицензии.
        /// </param>
        /// <param name="licenseInfo">
        /// Отображает информацию о лицензии.
        /// </param>
        public override void Process(LicenseContext context, LicenseInfo licenseInfo)
        {
            var licensedObjects = context.LicensedObjects;
            foreach (var licensedObject in licensedObjects)
            {
                // Only objects with no version, or with exactly the supported version, go on; any
                // other non-empty version string skips the object.
                var version = licensedObject[DrametecLicenseObjectsTags.VersionProperty];
                if (!(string.IsNullOrEmpty(version) || version == SupportedLicenseObjectVersion))
                {
                    continue;
                }

                var licensedObjectType = licensedObject[DrametecLicenseObjectsTags.TypeProperty];
                // Types with no entry in RoleTags are ignored, so the RoleTags indexer on the next
                // step is never reached with an unknown key.
                if (!DrametecLicenseObjectsTags.RoleTags.ContainsKey(licensedObjectType))
                {
                    continue;
                }

                var role = DrametecLicenseObjectsTags.RoleTags[licensedObjectType];
                // A known role is still dropped if the registration section does not list it among
                // its available task numbers.
                if (!ApplicationTaskRegistrationSection.AvailableTaskNumbers.Contains(role))
                {
                    continue;
                }

                var maxinstallationProerpty = licensedObject[DrametecLicenseObjectsTags.MaxInstallationProperty];
                const int upperLimit = 65535; 
                var value = ParseMaxinstallationValue(maxinstallationProerpty, upperLimit);
                // Attributes stay null for unversioned objects outside the State Watcher roles, so
                // those roles are stored with a value only.
                LicenseObjectAttributes attributes = null;
                if (StateWatcherWithoutVersion(licensedObject, role))
                {
                    attributes = ReadExpirationDateOfStateWatcher(licensedObject);
                }

                // The State Watcher branch needs a blank version, so for a versioned object this
                // branch alone decides the attributes; any property that is absent leaves its
                // attribute at the default.
                if (version == SupportedLicenseObjectVersion)
                {
                    attributes = new LicenseObjectAttributes();
                    var maxVersionProperty = licensedObject[DrametecLicenseObjectsTags.MaxVersionProperty];
                    if (maxVersionProperty != null)
                    {
                        attributes.MaxVersion = maxVersionProperty;
                    }
                    var activationDateProperty = licensedObject[DrametecLicenseObjectsTags.ActivationDateProperty];
                    if (activationDateProperty != null)
                    {
                        attributes.ActivationDate = ParseDate(activationDateProperty);
                    }
                    var expirationDateProperty = licensedObject[DrametecLicenseObjectsTags.ExpirationDateProperty];
                    if (expirationDateProperty != null)
                    {
                        attributes.ExpirationDate = ParseDate(expirationDateProperty);
                    }
                    var licenseObjectIdProperty = licensedObject[DrametecLicenseObjectsTags.LicenseObjectIdProperty];
                    if (licenseObjectIdProperty != null)
                    {
                        attributes.LicenseObjectId = licenseObjectIdProperty;
                    }
                }

                // Because of the filter at the top of the loop, version here is either null, empty
                // or the supported version.
                SetRoleValue(licenseInfo, role, value, attributes, version);
            }
        }

        /// <summary>
        /// When no installation value was parsed, this returns without touching licenseInfo.
        /// Otherwise a non-blank version selects SetRoleValueAndVersion so the version is stored
        /// with the role, and a blank one uses SetRoleValue.
        /// </summary>
        private static void SetRoleValue(LicenseInfo licenseInfo, AppliedTaskNumber appliedTaskNumber, LicenseValue value, LicenseObjectAttributes attributes, string version)
        {
            if (value == null)
            {
                return;
            }
            if (!string.IsNullOrWhiteSpace(version))
            {
                licenseInfo.SetRoleValueAndVersion(appliedTaskNumber, value, version, attributes);
            }
            else
            {
                licenseInfo.SetRoleValue(appliedTaskNumber, value, attributes);
            }
        }

        /// <summary>
        /// Builds attributes that hold only the expiration date; without that property an empty
        /// attributes object is still returned, so the role gets non-null attributes.
        /// </summary>
        private LicenseObjectAttributes ReadExpirationDateOfStateWatcher(LicensedObject licensedObject)
        {
            var result = new LicenseObjectAttributes();
            var expirationDateProperty = licensedObject[DrametecLicenseObjectsTags.ExpirationDateProperty];
            if (expirationDateProperty != null)
            {
                result.ExpirationDate = ParseDate(expirationDateProperty);
            }
            return result;
        }

        /// <summary>
        /// True only for the four State Watcher task numbers when the object's version property is
        /// null, empty or whitespace; the array is rebuilt on every call.
        /// </summary>
        private bool StateWatcherWithoutVersion(LicensedObject licensedObject, AppliedTaskNumber roleCode)
        {
            var stateWatcherApplicationTaskNumbers = new[]
            {
                AppliedTaskNumber.StateWatcher,
                AppliedTaskNumber.StateWatcherHW1000,
                AppliedTaskNumber.StateWatcherHW2000,
                AppliedTaskNumber.StateWatcherVA
            };
            return stateWatcherApplicationTaskNumbers.Contains(roleCode) &&
                   string.IsNullOrWhiteSpace(licensedObject[DrametecLicenseObjectsTags.VersionProperty]);
        }
    }
}
