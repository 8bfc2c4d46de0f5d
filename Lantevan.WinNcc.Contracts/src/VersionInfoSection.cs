/*
 * Holds nine version-related license properties: eight integer versions and one string version,
 * each wrapped in a LicenseProperty with its own numeric code. Typed accessors read and write the
 * wrapped values, and Clone copies every wrapper into a new section. GetAllProperties exposes the
 * nine wrappers to code that handles sections generically.
 */
using Lantevan.WinNcc.Contracts.License.Sections;
using System;
using System.Collections.Generic;

namespace Lantevan.WinNcc.Contracts
{
    public class VersionInfoSection : LicenseSection
    {
        /// <summary>
        /// Each field is created in the parameterless constructor, and the accessors below rely on
        /// it being set.
        /// </summary>
        LicenseProperty appControlVersionProperty;
        LicenseProperty cccVersionProperty;
        LicenseProperty dispatcherVersionProperty;
        LicenseProperty iplirVersionProperty;
        LicenseProperty kcaVersionProperty;
        LicenseProperty mailVersionProperty;
        LicenseProperty paymentProgramVersionProperty;
        LicenseProperty sconfigVersionProperty;
        LicenseProperty vipnetVersionProperty;

        /// <summary>
        /// Every integer property starts at 0 and the VIPNET property starts as a null string. Only
        /// the VIPNET property is also given a name and a LicenseCategory.
        /// </summary>
        public VersionInfoSection()
        {
            sconfigVersionProperty = new LicenseProperty(LicenseValue.FromInt(0), 37);
            cccVersionProperty = new LicenseProperty(LicenseValue.FromInt(0), 38);
            mailVersionProperty = new LicenseProperty(LicenseValue.FromInt(0), 39);
            paymentProgramVersionProperty = new LicenseProperty(LicenseValue.FromInt(0), 40);
            dispatcherVersionProperty = new LicenseProperty(LicenseValue.FromInt(0), 41);
            iplirVersionProperty = new LicenseProperty(LicenseValue.FromInt(0), 44);
            vipnetVersionProperty = new LicenseProperty(LicenseValue.FromString(null), 45,
                "MaximumVersionOfViPNetAdministrator", Enumerations.LicenseCategory.InformationAboutNetworkProperty);
            kcaVersionProperty = new LicenseProperty(LicenseValue.FromInt(0), 43);
            appControlVersionProperty = new LicenseProperty(LicenseValue.FromInt(0), 9);
        }

        /// <summary>
        /// Chaining to this() creates all nine wrappers first, so the setters below write into
        /// existing properties; omitted arguments leave the integer versions at 0.
        /// </summary>
        public VersionInfoSection(string vipnet_Version, int sconfig_Version = 0, int ccc_Version = 0, int mail_Version = 0, int paymentProgram_Version = 0, int dispatcher_Version = 0, int iplir_Version = 0, int kca_Version = 0, int appControl_Version = 0)
            : this()
        {
            VIPNET_Version = vipnet_Version;
            SCONFIG_Version = sconfig_Version;
            CCC_Version = ccc_Version;
            MAIL_Version = mail_Version;
            PaymentProgram_Version = paymentProgram_Version;
            Dispatcher_Version = dispatcher_Version;
            IPLIR_Version = iplir_Version;
            KCA_Version = kca_Version;
            AppControl_Version = appControl_Version;
        }

        /// <summary>
        /// The getter casts the stored value back to int, matching the int written by the setter
        /// and the FromInt default.
        /// </summary>
        public int AppControl_Version
        {
            get { return (int)appControlVersionProperty.Value; }
            set { appControlVersionProperty.Value = value; }
        }
        /// <summary>
        /// The AppControl property alone exposes the version string of its LicenseProperty,
        /// separately from its integer value.
        /// </summary>
        public string AppControlLicenseObjectVersion
        {
            get { return appControlVersionProperty.Version; }
            set { appControlVersionProperty.Version = value; }
        }

        public int CCC_Version
        {
            get { return (int)cccVersionProperty.Value; }
            set { cccVersionProperty.Value = value; }
        }

        public int Dispatcher_Version
        {
            get { return (int)dispatcherVersionProperty.Value; }
            set { dispatcherVersionProperty.Value = value; }
        }

        public int IPLIR_Version
        {
            get { return (int)iplirVersionProperty.Value; }
            set { iplirVersionProperty.Value = value; }
        }

        public int KCA_Version
        {
            get { return (int)kcaVersionProperty.Value; }
            set { kcaVersionProperty.Value = value; }
        }

        public int MAIL_Version
        {
            get { return (int)mailVersionProperty.Value; }
            set { mailVersionProperty.Value = value; }
        }

        public int PaymentProgram_Version {
            get { return (int)paymentProgramVersionProperty.Value; }
            set { paymentProgramVersionProperty.Value = value; }
        }

        public int SCONFIG_Version
        {
            get { return (int)sconfigVersionProperty.Value; }
            set { sconfigVersionProperty.Value = value; }
        }

        /// <summary>
        /// Unlike the others, this accessor works with a string, and the default constructor leaves
        /// it null.
        /// </summary>
        public string VIPNET_Version
        {
            get { return (string)vipnetVersionProperty.Value; }
            set { vipnetVersionProperty.Value = value; }
        }

        /// <summary>
        /// Starts from a default section and replaces each of the nine fields with the Clone of the
        /// matching property, so the result's values and versions come from this instance rather
        /// than from the constructor defaults.
        /// </summary>
        public override LicenseSection Clone()
        {
            VersionInfoSection result = new VersionInfoSection();
            result.vipnetVersionProperty = vipnetVersionProperty.Clone();
            result.sconfigVersionProperty = sconfigVersionProperty.Clone();
            result.cccVersionProperty = cccVersionProperty.Clone();
            result.mailVersionProperty = mailVersionProperty.Clone();
            result.paymentProgramVersionProperty = paymentProgramVersionProperty.Clone();
            result.dispatcherVersionProperty = dispatcherVersionProperty.Clone();
            result.iplirVersionProperty = iplirVersionProperty.Clone();
            result.kcaVersionProperty = kcaVersionProperty.Clone();
            result.appControlVersionProperty = appControlVersionProperty.Clone();
            return result;
        }

        /// <summary>
        /// Each call returns a new array of the nine properties, in field-name order rather than
        /// constructor order; the elements are this section's own property fields.
        /// </summary>
        public override IEnumerable<LicenseProperty> GetAllProperties()
        {
            return new[]
            {
                appControlVersionProperty,
                cccVersionProperty,
                dispatcherVersionProperty,
                iplirVersionProperty,
                kcaVersionProperty,
                mailVersionProperty,
                paymentProgramVersionProperty,
                sconfigVersionProperty,
                vipnetVersionProperty
            };
        }
    }
}
