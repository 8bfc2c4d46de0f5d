/*
 * Builds a one-line readable summary of LicenseObjectAttributes. Both public methods return null
 * for empty attributes. Otherwise they feed the private Summary builder a version part, then a
 * validity part. GetSummary also adds an identifier part when the ShowLicenseObjectId app setting
 * equals "True", ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using Lantevan.WinNcc.Contracts.License.Sections;
using Lantevan.WinNcc.Contracts.Properties;

namespace Lantevan.WinNcc.Contracts.License
{
    public static class LicenseExtensions
    {
        public static string GetSummary(this LicenseObjectAttributes attributes)
        {
            // Empty attributes give null, but non-empty attributes whose values are all blank give
            // an empty string.
            if (attributes.IsEmpty())
            {
                return null;
            }

            var summary = new Summary();
            summary.AddVersion(attributes);
            summary.AddValidity(attributes);

            // An absent setting reads as null, which never equals "True", so the identifier is
            // left out by default.
            string showLicenseId = ConfigurationManager.AppSettings["ShowLicenseObjectId"];
            if (string.Equals(showLicenseId, "True", StringComparison.InvariantCultureIgnoreCase))
            {
                summary.AddId(attributes);
            }
            
            return summary.ToString();
        }

        /// <summary>
        /// Never reads configuration, so the identifier never appears.
        /// </summary>
        public static string GetSummaryWithoutId(this LicenseObjectAttributes attributes)
        {
            if (attributes.IsEmpty())
            {
                return null;
            }

            var summary = new Summary();
            summary.AddVersion(attributes);
            summary.AddValidity(attributes);

            return summary.ToString();
        }

        private static void AddId(this Summary summary, LicenseObjectAttributes attributes)
        {
            summary.AppendPart(Resources.licenseObjectIdentifier, attributes.LicenseObjectId);
            summary.EndPart();
        }

        private static void AddValidity(this Summary summary, LicenseObjectAttributes attributes)
        {
            // The bare label does not mark the part valid, so if both dates are null, EndPart
            // drops the whole validity part, label included.
            summary.AppendPart(Resources.isValid);
            // Dates use the current culture's short format; with only ExpirationDate set, the part
            // reads "<isValid> <tillDate> <date>".
            summary.AppendPart(Resources.fromDate, attributes.ActivationDate);
            summary.AppendPart(Resources.tillDate, attributes.ExpirationDate);
            summary.EndPart();
        }

        private static void AddVersion(this Summary summary, LicenseObjectAttributes attributes)
        {
            summary.AppendPart(Resources.upToVersion, attributes.MaxVersion);
            summary.EndPart();
        }

        private class Summary
        {
            /// <summary>
            /// Fragments of the part being built; every EndPart clears them.
            /// </summary>
            private readonly List<string> part = new List<string>();

            /// <summary>
            /// Finished parts, each a space-joined fragment list.
            /// </summary>
            private readonly List<string> parts = new List<string>();

            /// <summary>
            /// Set by either value-bearing AppendPart overload and reset in EndPart; it decides
            /// whether the current part is kept.
            /// </summary>
            private bool partValid;

            public void AppendPart(string label)
            {
                this.part.Add(label);
            }

            public void AppendPart(string label, string value)
            {
                // Null or empty values add nothing, so a part holding only such values is
                // discarded at EndPart.
                if (!string.IsNullOrEmpty(value))
                {
                    this.part.Add(string.Format("{0} {1}", label, value));
                    this.partValid = true;
                }
            }

            public void AppendPart(string label, DateTime? value)
            {
                if (value.HasValue)
                {
                    this.part.Add(string.Format(
                        "{0} {1}",
                        label,
                        value.Value.ToShortDateString()));
                    this.partValid = true;
                }
            }

            /// <summary>
            /// Call this after each group of AppendPart calls; fragments not closed by EndPart
            /// never reach ToString.
            /// </summary>
            public void EndPart()
            {
                if (this.partValid)
                {
                    this.parts.Add(string.Join(" ", this.part));
                }

                this.part.Clear();
                this.partValid = false;
            }

            public override string ToString()
            {
                // Joins kept parts with ", ", for example "<version part>, <validity part>"; it
                // returns an empty string when no part was kept.
                return string.Join(", ", this.parts);
            }
        }
    }
}
