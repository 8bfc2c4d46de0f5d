/*
 * Keeps two retention periods in days, one for audit and one for envelopes, each with public
 * inclusive bounds and a static validator that callers can check before assigning. The setters
 * store the value, raise a notification and only then validate, throwing ValidationException with
 * a formatted resource message when the value is out of range. Both periods default to 60 through
 * field initializers, and OnDeserializing restores the envelopes default.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Properties;
using Lantevan.WinNcc.Contracts.Settings;

namespace Lantevan.WinNcc.Contracts.Settings {
    [SettingsType(SettingsType.Journal)]
    [DataContract(Namespace = XmlNamespaces.WinNcc)]
    public class JournalOptionsSection : SettingsSection {
        public static readonly int MaximumCountDaysStorageForAudit = 365;
        public static readonly int MaximumCountDaysStorageForEnvelopes = 365;
        public static readonly int MinimumCountDaysStorageForAudit = 7;
        public static readonly int MinimumCountDaysStorageForEnvelopes = 1;

        private static readonly int defaultCountDaysStorageForAudit = 60;
        private static readonly int defaultCountDaysStorageForEnvelopes = 60;

        private int countDaysStorageForAudit = defaultCountDaysStorageForAudit;
        private int countDaysStorageForEnvelopes = defaultCountDaysStorageForEnvelopes;

        /// <summary>
        /// Serialized under the element name CountDaysStorage, so the wire name stays fixed
        /// whatever the property is called.
        /// </summary>
        [DataMember(Name = "CountDaysStorage")]
        public int CountDaysStorageForAudit {
            get {
                return countDaysStorageForAudit;
            }
            set {
                // The field is written and PropertyChanged raised before the range check. A
                // rejected value, say 400, is therefore already stored, and the section is already
                // marked dirty through the Initialize handler, when ValidationException is thrown.
                countDaysStorageForAudit = value;
                Notify("DaysStorage");
                if(!ValidateCountDaysStorageForAudit(value)) {
                    throw new ValidationException(
                        string.Format(Resources.CountDaysStorageWarning, MinimumCountDaysStorageForAudit, MaximumCountDaysStorageForAudit));
                }
            }
        }

        [DataMember]
        public int CountDaysStorageForEnvelopes {
            get {
                return countDaysStorageForEnvelopes;
            }
            set {
                countDaysStorageForEnvelopes = value;
                Notify("CountDaysStorageForEnvelopes");
                if(!ValidateCountDaysStorageForEnvelopes(value)) {
                    throw new ValidationException(
                        string.Format(Resources.CountDaysStorageWarningForEnvelopes, MinimumCountDaysStorageForEnvelopes, MaximumCountDaysStorageForEnvelopes));
                }
            }
        }

        /// <summary>
        /// Both bounds are inclusive: 7 and 365 pass, while 6 and 366 fail.
        /// </summary>
        public static bool ValidateCountDaysStorageForAudit(int value) {
            return !(value < MinimumCountDaysStorageForAudit || value > MaximumCountDaysStorageForAudit);
        }

        /// <summary>
        /// The range is 1 to 365 inclusive, so 0 fails.
        /// </summary>
        public static bool ValidateCountDaysStorageForEnvelopes(int value) {
            return !(value < MinimumCountDaysStorageForEnvelopes || value > MaximumCountDaysStorageForEnvelopes);
        }

        /// <summary>
        /// The data contract serializer skips constructors and field initializers, so this sets the
        /// envelopes period to 60 before members are read; a stream without that element leaves it
        /// at 60. Going through the setter also raises PropertyChanged, and 60 passes validation.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext c) {
            CountDaysStorageForEnvelopes = defaultCountDaysStorageForEnvelopes;
        }
    }
}
