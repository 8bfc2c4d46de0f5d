namespace Lantevan.WinNcc.Core
{
    /// <summary>
    /// Категории WinNccLogger.
    /// </summary>
    public static class WinNccCategory
    {
        /// <summary>
        /// AuditLogging
        /// </summary>
        public const string AuditLogging = "AuditLogging";

        /// <summary>
        /// Authenfication
        /// </summary>
        public const string Authenfication = "Authentication";

        /// <summary>
        /// Command
        /// </summary>
        public const string Command = "Command";

        /// <summary>
        /// Converter
        /// </summary>
        public const string Converter = "Converter";

        /// <summary>
        /// Data
        /// </summary>
        public const string Data = "Data";

        /// <summary>
        /// Dictionary
        /// </summary>
        public const string Dictionary = "Dictionary";

        /// <summary>
        /// DomainLogic
        /// </summary>
        public const string DomainLogic = "DomainLogic";

        /// <summary>
        /// EventMessage
        /// </summary>
        public const string EventMessage = "EventMessage";

        /// <summary>
        /// Events
        /// </summary>
        public const string Events = "Events";

        /// <summary>
        /// Export
        /// </summary>
        public const string Export = "Export";

        /// <summary>
        /// FileWatcher
        /// </summary>
        public const string FileWatcher = "FileWatcher";

        /// <summary>
        /// GetEntityProperty
        /// </summary>
        public const string GetEntityProperty = "GetEntityProperty";

        /// <summary>
        /// Import
        /// </summary>
        public const string Import = "Import";

        /// <summary>
        /// Infrastructure
        /// </summary>
        public const string Infrastructure = "Infrastructure";

        /// <summary>
        /// Integrity
        /// </summary>
        public const string Integrity = "Integrity";

        /// <summary>
        /// Journal
        /// </summary>
        public const string Journal = "Journal";

        /// <summary>
        /// KcaInteraction
        /// </summary>
        public const string KcaInteraction = "KcaInteraction";

        /// <summary>
        /// LicenseProcessing
        /// </summary>
        public const string LicenseProcessing = "LicenseProcessing";

        /// <summary>
        /// NativeInterop
        /// </summary>
        public const string NativeInterop = "NativeInterop";

        /// <summary>
        /// NetworkManagement
        /// </summary>
        public const string NetworkManagement = "NetworkManagement";

        /// <summary>
        /// Presentation
        /// </summary>
        public const string Presentation = "Presentation";

        /// <summary>
        /// ProcessTemplates
        /// </summary>
        public const string ProcessTemplates = "ProcessTemplates";

        /// <summary>
        /// RCRequests
        /// </summary>
        public const string RCRequests = "RCRequests";

        /// <summary>
        /// ReceiveEnvelopes
        /// </summary>
        public const string ReceiveEnvelopes = "ReceiveEnvelopes";

        /// <summary>
        /// RetrievingData
        /// </summary>
        public const string RetrievingData = "RetrievingData";

        /// <summary>
        /// RplRequests
        /// </summary>
        public const string RplRequests = "RplRequests";

        /// <summary>
        /// ScenarioController
        /// </summary>
        public const string ScenarioController = "ScenarioController";

        /// <summary>
        /// SendEnvelopes
        /// </summary>
        public const string SendEnvelopes = "SendEnvelopes";

        /// <summary>
        /// ServerInteraction
        /// </summary>
        public const string ServerInteraction = "ServerInteraction";

        /// <summary>
        /// SoftwareUpdating
        /// </summary>
        public const string SoftwareUpdating = "SoftwareUpdating";

        /// <summary>
        /// Tests
        /// </summary>
        public const string Tests = "Tests";

        /// <summary>
        /// UnexpectedError
        /// </summary>
        public const string UnexpectedError = "UnexpectedError";

        /// <summary>
        /// Workflow
        /// </summary>
        public const string Workflow = "Workflow";
    }
}
