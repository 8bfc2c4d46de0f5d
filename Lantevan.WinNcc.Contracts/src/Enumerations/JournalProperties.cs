/*
 * Defines the string keys of journal record properties as constants. Each constant carries a
 * ResourceDescription attribute naming a separate resource key. In every entry but one, the
 * constant's value equals its field name, but the resource key often differs from both.
 */
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
    /// <summary>
    /// Holds only const fields. C# copies const values into the code that uses them at compile
    /// time, so changing a value here means rebuilding every assembly that reads it.
    /// </summary>
    public sealed class JournalProperties
    {
        // ReSharper disable InconsistentNaming

        [ResourceDescription("AccountName")]
        public const string AccountName = "AccountName";

        [ResourceDescription("ContentLength")]
        public const string ContentLength = "ContentLength";

        /// <summary>
        /// Shares the resource key "Status" with EventState, so two different stored keys map to
        /// the same resource entry.
        /// </summary>
        [ResourceDescription("Status")]
        public const string EnvelopeEventStatus = "EnvelopeEventStatus";

        /// <summary>
        /// The resource key here is "SourceEnvelopeName", while the SourceEnvelopeName constant
        /// below uses "TransportEnvelopeName", so in this pair the keys do not follow the field
        /// names.
        /// </summary>
        [ResourceDescription("SourceEnvelopeName")]
        public const string EnvelopeName = "EnvelopeName";

        [ResourceDescription("EnvelopeType")]
        public const string EnvelopeType = "EnvelopeType";

        [ResourceDescription("EventIdentifier")]
        public const string EventId = "EventId";

        [ResourceDescription("Status")]
        public const string EventState = "EventState";

        [ResourceDescription("EventDate")]
        public const string EventTime = "EventTime";

        [ResourceDescription("EventType")]
        public const string EventType = "EventType";

        [ResourceDescription("EnvelopeContent")]
        public const string HasEnvelopeContent = "HasEnvelopeContent";

        [ResourceDescription("Identifier")]
        public const string Id = "Id";

        [ResourceDescription("NetworkName")]
        public const string NetworkName = "NetworkName";

        [ResourceDescription("NetworkNumber")]
        public const string NetworkNumber = "NetworkNumber";

        [ResourceDescription("NodeIdentifier")]
        public const string NodeIdentifier = "NodeIdentifier";

        [ResourceDescription("NodeName")]
        public const string NodeName = "NodeName";

        /// <summary>
        /// The stored key stays "ParticipantDomainModel" while the resource key is
        /// "ParticipantType".
        /// </summary>
        [ResourceDescription("ParticipantType")]
        public const string ParticipantDomainModel = "ParticipantDomainModel";

        [ResourceDescription("ParticipantIdentifier")]
        public const string ParticipantIdentifier = "ParticipantIdentifier";

        /// <summary>
        /// The String variant reuses the ParticipantIdentifier resource key; SourceIdentifierString
        /// below pairs with SourceIdentifier the same way.
        /// </summary>
        [ResourceDescription("ParticipantIdentifier")]
        public const string ParticipantIdentifierString = "ParticipantIdentifierString";

        [ResourceDescription("ParticipantName")]
        public const string ParticipantName = "ParticipantName";

        [ResourceDescription("ParticipantCount")]
        public const string ParticipantsCount = "ParticipantsCount";

        [ResourceDescription("ProcessedDate")]
        public const string ProcessDate = "ProcessDate";

        /// <summary>
        /// Имя квитанции.
        /// </summary>
        public const string ReceiptEnvelopeName = "ReceiptEnvelopeName";

        /// <summary>
        /// Stored as "RecordDate" but described by the "ReceiveDate" resource key; ProcessDate and
        /// RplRequestType likewise use keys "ProcessedDate" and "RequestType".
        /// </summary>
        [ResourceDescription("ReceiveDate")]
        public const string RecordDate = "RecordDate";

        [ResourceDescription("RequestType")]
        public const string RplRequestType = "RplRequestType";

        [ResourceDescription("SentDate")]
        public const string SentDate = "SentDate";

        [ResourceDescription("TransportEnvelopeName")]
        public const string SourceEnvelopeName = "SourceEnvelopeName";

        [ResourceDescription("SourceIdentifier")]
        public const string SourceIdentifier = "SourceIdentifier";

        [ResourceDescription("SourceIdentifier")]
        public const string SourceIdentifierString = "SourceIdentifierString";

        [ResourceDescription("SourceObjectName")]
        public const string SourceName = "SourceName";

        /// <summary>
        /// The only constant whose value differs from its field name: it holds "ObjectType", so
        /// code that matches on the stored string must use "ObjectType", not "SourceType".
        /// </summary>
        [ResourceDescription("ObjectType")]
        public const string SourceType = "ObjectType";

        [ResourceDescription("KeyInfoType")]
        public const string SummaryKeyInfoContentType = "SummaryKeyInfoContentType";

        /// <summary>
        /// Described by the "PrivateHeaderName" resource key rather than one named after the field.
        /// </summary>
        [ResourceDescription("PrivateHeaderName")]
        public const string TransportName = "TransportName";

        /// <summary>
        /// Uses resource key "SoftwareUpdateDate"; UpdateType and UpdateVersion below keep keys
        /// that match their names.
        /// </summary>
        [ResourceDescription("SoftwareUpdateDate")]
        public const string UpdateDate = "UpdateDate";

        [ResourceDescription("UpdateType")]
        public const string UpdateType = "UpdateType";

        [ResourceDescription("UpdateVersion")]
        public const string UpdateVersion = "UpdateVersion";

        [ResourceDescription("UserIdentifier")]
        public const string UserIdentifier = "UserIdentifier";

        [ResourceDescription("UserName")]
        public const string UserName = "UserName";

        // ReSharper restore InconsistentNaming
    }
}
