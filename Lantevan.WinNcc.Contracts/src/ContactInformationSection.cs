/*
 * Holds the contact details shown to the user as nine string-valued license properties. The
 * parameterless constructor creates each one with a null string value, a line number from 46 to
 * 54, a name resource key, the supplemental information category and a display order from 1 to 9.
 * The public properties read and replace only the Value of those objects. GetAllProperties exposes
 * them to generic section handling, and Clone rebuilds the section from cloned properties. The
 * second constructor runs the first before assigning, so the backing objects exist before any
 * setter touches them.
 */
using System.Collections.Generic;

using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Секция с информацией о контактах. Этот раздел используется только для отображения информации пользователю и не влияет на логику приложения
    /// </summary>
    public class ContactInformationSection : LicenseSection
    {
        /// <summary>
        /// Each backing field pairs one contact value with its line number, name key, category and
        /// order. The public properties below only cast or replace the value part, so that metadata
        /// stays as the constructor set it.
        /// </summary>
        private LicenseProperty copyrightProperty;
        private LicenseProperty emailInternationalProperty;
        private LicenseProperty emailProperty;
        private LicenseProperty faxInternationalProperty;
        private LicenseProperty faxProperty;
        private LicenseProperty phonesInternationalProperty;
        private LicenseProperty phonesProperty;
        private LicenseProperty webAddressInternationalProperty;
        private LicenseProperty webAddressProperty;

        /// <summary>
        /// Every property starts with an empty string value, and line numbers 46 to 54 rise in step
        /// with orders 1 to 9, from the issuer line through the international fax.
        /// </summary>
        public ContactInformationSection()
        {
            // The line number, category and name given here are what IsSameTypeAs and the
            // structural comparer match on when sections from different licenses are compared.
            this.copyrightProperty = new LicenseProperty(
                Contracts.License.Sections.LicenseValue.FromString(null),
                46,
                "LicenseIssuer",
                LicenseCategory.SupplementalInformationProperty,
                1);

            this.webAddressProperty = new LicenseProperty(
                Contracts.License.Sections.LicenseValue.FromString(null),
                47,
                "WebSite",
                LicenseCategory.SupplementalInformationProperty,
                2);

            this.emailProperty = new LicenseProperty(
                Contracts.License.Sections.LicenseValue.FromString(null),
                48,
                "EmailRussia",
                LicenseCategory.SupplementalInformationProperty,
                3);

            this.phonesProperty = new LicenseProperty(
                Contracts.License.Sections.LicenseValue.FromString(null),
                49,
                "PhoneRussia",
                LicenseCategory.SupplementalInformationProperty,
                4);

            this.faxProperty = new LicenseProperty(
                Contracts.License.Sections.LicenseValue.FromString(null),
                50,
                "FaxRussia",
                LicenseCategory.SupplementalInformationProperty,
                5);

            this.webAddressInternationalProperty = new LicenseProperty(
                Contracts.License.Sections.LicenseValue.FromString(null),
                51,
                "WebsiteInternational",
                LicenseCategory.SupplementalInformationProperty,
                6);

            this.emailInternationalProperty = new LicenseProperty(
                Contracts.License.Sections.LicenseValue.FromString(null),
                52,
                "EmailInternational",
                LicenseCategory.SupplementalInformationProperty,
                7);

            this.phonesInternationalProperty = new LicenseProperty(
                Contracts.License.Sections.LicenseValue.FromString(null),
                53,
                "PhoneInternational",
                LicenseCategory.SupplementalInformationProperty,
                8);

            this.faxInternationalProperty = new LicenseProperty(
                Contracts.License.Sections.LicenseValue.FromString(null),
                54,
                "FaxInternational",Enumerations.LicenseCategory.SupplementalInformationProperty, 9);
        }

        /// <summary>
        /// Chains to the parameterless constructor first, because each setter below writes into a
        /// backing property object that only that constructor creates.
        /// </summary>
        public ContactInformationSection(
            string copyright,
            string webAddress,
            string email,
            string phones,
            string fax,
            string webAddressInternational,
            string emailInternational,
            string phonesInternational,
            string faxInternational)
            : this()
        {
            this.Copyright = copyright;
            this.WebAddress = webAddress;
            this.Email = email;
            this.Phones = phones;
            this.Fax = fax;
            this.WebAddressInternational = webAddressInternational;
            this.EmailInternational = emailInternational;
            this.PhonesInternational = phonesInternational;
            this.FaxInternational = faxInternational;
        }

        /// <summary>
        /// The getter casts the stored license value to string and the setter replaces the stored
        /// value, relying on conversions between string and the license value type. The other eight
        /// properties follow the same pattern.
        /// </summary>
        public string Copyright
        {
            get => (string)this.copyrightProperty.Value;

            set => this.copyrightProperty.Value = value;
        }

        public string Email
        {
            get => (string)this.emailProperty.Value;

            set => this.emailProperty.Value = value;
        }

        public string EmailInternational
        {
            get => (string)this.emailInternationalProperty.Value;

            set => this.emailInternationalProperty.Value = value;
        }

        public string Fax
        {
            get => (string)this.faxProperty.Value;

            set => this.faxProperty.Value = value;
        }

        public string FaxInternational
        {
            get => (string)this.faxInternationalProperty.Value;

            set => this.faxInternationalProperty.Value = value;
        }

        public string Phones
        {
            get => (string)this.phonesProperty.Value;

            set => this.phonesProperty.Value = value;
        }

        public string PhonesInternational
        {
            get => (string)this.phonesInternationalProperty.Value;

            set => this.phonesInternationalProperty.Value = value;
        }

        public string WebAddress
        {
            get => (string)this.webAddressProperty.Value;

            set => this.webAddressProperty.Value = value;
        }

        public string WebAddressInternational
        {
            get => (string)this.webAddressInternationalProperty.Value;

            set => this.webAddressInternationalProperty.Value = value;
        }

        /// <summary>
        /// Returns a new array on each call, in alphabetical field order rather than the
        /// constructor's display order. A caller that needs display order can sort by each
        /// property's Order.
        /// </summary>
        public override IEnumerable<LicenseProperty> GetAllProperties()
        {
            return new[]
            {
                this.copyrightProperty,
                this.emailInternationalProperty,
                this.emailProperty,
                this.faxInternationalProperty,
                this.faxProperty,
                this.phonesInternationalProperty,
                this.phonesProperty,
                this.webAddressInternationalProperty,
                this.webAddressProperty
            };
        }

        /// <summary>
        /// Starts from a default section and then overwrites all nine fields through the object
        /// initializer, so the clone carries each property's own Clone, with its current value and
        /// metadata, in place of the defaults. A property added to this section must also be added
        /// here, or the clone keeps its empty default.
        /// </summary>
        public override LicenseSection Clone()
        {
            ContactInformationSection clone = new ContactInformationSection
            {
                copyrightProperty = copyrightProperty.Clone(),
                webAddressProperty = webAddressProperty.Clone(),
                emailProperty = emailProperty.Clone(),
                phonesProperty = phonesProperty.Clone(),
                faxProperty = faxProperty.Clone(),
                webAddressInternationalProperty = webAddressInternationalProperty.Clone(),
                emailInternationalProperty = emailInternationalProperty.Clone(),
                phonesInternationalProperty = phonesInternationalProperty.Clone(),
                faxInternationalProperty = faxInternationalProperty.Clone()
            };
            return clone;
        }
    }
}
