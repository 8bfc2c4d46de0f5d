/*
 * Holds the license's dates and related values as five license properties, built with empty values
 * by the parameterless constructor and exposed through typed getters and setters. TerminationDate
 * derives the end of validity: an explicit expiration date wins; otherwise a day count is added to
 * the installation date resolved from the service locator. Clone and GetAllProperties let generic
 * license code copy and enumerate the section. A separate method sets the state watcher
 * expiration, which has no public property.
 */
using System;
using System.Collections.Generic;

using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.License;
using Lantevan.WinNcc.ServiceLocation;

using Unity;

namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Секция "Свойства лицензии" содержит в себе даты лицензии, начало и конец периода, в течение которого лиценция действительна
    /// </summary>
    public class LicensePropertiesSection : LicenseSection
    {
        private LicenseProperty copyrightProperty;
        private LicenseProperty durationInDaysProperty;
        private LicenseProperty expirationDateProperty;
        private LicenseProperty licenseCreatorProperty;
        private LicenseProperty stateWatcherExpirationDateProperty;

        public LicensePropertiesSection()
        {
            this.durationInDaysProperty = new LicenseProperty(
                Contracts.License.Sections.LicenseValue.FromNullableInt(null),
                7,
                null,
                default(LicenseCategory),
                0);

            this.copyrightProperty = new LicenseProperty(
                Contracts.License.Sections.LicenseValue.FromString(null),
                1,
                null,
                default(LicenseCategory),
                0);

            // Only a line number is passed, so name, category and order take the constructor
            // defaults.
            this.licenseCreatorProperty = new LicenseProperty(Contracts.License.Sections.LicenseValue.FromString(null), 80);

            this.expirationDateProperty = new LicenseProperty(
                Contracts.License.Sections.LicenseValue.FromDateTime(null),
                12,
                "LicenseValidTill",
                LicenseCategory.InformationAboutNetworkProperty,
                5);

            this.stateWatcherExpirationDateProperty = new LicenseProperty(
                Contracts.License.Sections.LicenseValue.FromDateTime(null),
                14,
                "StateWatcherValidPeriod",
                default(LicenseCategory),
                6);
        }

        /// <summary>
        /// Chains to the parameterless constructor so the backing properties exist before the
        /// setters write to them. The state watcher expiration stays empty here.
        /// </summary>
        public LicensePropertiesSection(DateTime? expirationDate, string licenseCreator, int? durationInDays = null, string copyright = null)
            : this()
        {
            this.ExpirationDate = expirationDate;
            this.LicenseCreator = licenseCreator;
            this.DurationInDays = durationInDays;
            this.Copyright = copyright;
        }

        public string Copyright
        {
            get => (string)this.copyrightProperty.Value;
            set => this.copyrightProperty.Value = value;
        }

        public int? DurationInDays
        {
            get => (int?)this.durationInDaysProperty.Value;
            // Unlike the other setters, this one wraps the value with FromNullableInt explicitly,
            // keeping the nullable-integer form the constructor starts with.
            set => this.durationInDaysProperty.Value = Contracts.License.Sections.LicenseValue.FromNullableInt(value);
        }

        public DateTime? ExpirationDate
        {
            get => (DateTime?)this.expirationDateProperty.Value;
            set => this.expirationDateProperty.Value = value;
        }

        public string LicenseCreator
        {
            get => (string)this.licenseCreatorProperty.Value;
            set => this.licenseCreatorProperty.Value = value;
        }

        /// <summary>
        /// For example, with no expiration date and a DurationInDays of 30, the result is the
        /// installation date plus 30 days. With neither set it is null, and a set expiration date
        /// is returned even when a duration also exists.
        /// </summary>
        public DateTime? TerminationDate
        {
            get
            {
                if (this.ExpirationDate.HasValue)
                {
                    return this.ExpirationDate.Value;
                }

                if (this.DurationInDays.HasValue)
                {
                    // Resolved through the global service locator on every read that reaches this
                    // branch, so IInstallationDateHelper must be registered before such a read.
                    IInstallationDateHelper installationDateHelper = ServiceLocator.Current.Resolve<IInstallationDateHelper>();
                    return installationDateHelper.InstallationDate + TimeSpan.FromDays(this.DurationInDays.Value);
                }

                return null;
            }
        }

        /// <summary>
        /// Starts from a default section and replaces all five backing fields with clones,
        /// including the state watcher property that no public setter reaches.
        /// </summary>
        public override LicenseSection Clone()
        {
            LicensePropertiesSection clone = new LicensePropertiesSection
            {
                expirationDateProperty = expirationDateProperty.Clone(),
                licenseCreatorProperty = licenseCreatorProperty.Clone(),
                durationInDaysProperty = durationInDaysProperty.Clone(),
                stateWatcherExpirationDateProperty = stateWatcherExpirationDateProperty.Clone(),
                copyrightProperty = copyrightProperty.Clone()
            };
            return clone;
        }

        public override IEnumerable<LicenseProperty> GetAllProperties()
        {
            return new[]
            {
                this.copyrightProperty,
                this.durationInDaysProperty,
                this.expirationDateProperty,
                this.licenseCreatorProperty,
                this.stateWatcherExpirationDateProperty
            };
        }

        /// <summary> Устанавливает StateWatcherExpirationDate для Receiving Server. </summary>
        public void SetStateWatcherExpirationDateForRe(DateTime? dateTime)
        {
            this.stateWatcherExpirationDateProperty.Value = dateTime;
        }
    }
}
