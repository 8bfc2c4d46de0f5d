/*
 * Holds a service's refresh interval and working-state flag as a settings section. The interval
 * has no default, so it is zero unless set or present in the stream. The flag is forced to true
 * before deserialization, so a stream without it yields true.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Settings {
    /// <summary>
    /// Содержит параметры сервиса TransportCalculator
    /// </summary>
    [SettingsType(SettingsType.TransportCalculator)]
    [DataContract(Namespace = XmlNamespaces.WinNcc)]
    public class TransportCalculatorSettingsSection : SettingsSection {
        /// <summary>
        /// Интервал актуализации состояния сервиса
        /// </summary>
        [DataMember(Name = "ScheduleIntervalInMilliseconds")]
        public int ScheduleIntervalInMilliseconds { get;  set; }

        /// <summary>
        /// The explicit Name matches the property name, so the wire name stays fixed even if the
        /// property is renamed.
        /// </summary>
        [DataMember(Name = "ServiceWorkingState")]
        [SuppressMessage("Microsoft.Usage", "CA2241:ProvideDeserializationMethodsForOptionalFields")]
        public bool ServiceWorkingState { get; set; }

        /// <summary>
        /// Runs before members are read, because the serializer skips constructors. Assigning
        /// through the auto property raises no notification, so the section is not marked dirty.
        /// </summary>
        [OnDeserializing]
        void OnDeserializing(StreamingContext c) {
            ServiceWorkingState = true;
        }
    }
}
