/*
 * Client-side proxy that forwards file, license, report and incoming-data calls to the file
 * transfer service through the Run helper inherited from BaseClient<IFileTransferService>. Each
 * method hands one service call with its own argument to Run and returns the result, if there is
 * one, with nothing added. Methods that take a request or license object first write
 * SessionInfo.Current.SessionId into it, so a current session is read on every such call. The
 * remaining methods pass their arguments on untouched, and one of them also writes a log entry
 * first.
 */
using Lantevan.WinNcc.Common.Client;
using Lantevan.WinNcc.Contracts;

using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.Contracts.License;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Lantevan.WinNcc.Contracts.DataContracts;

using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Envelopes;

namespace Lantevan.WinNcc.Communication.Client
{
    public class FileTransferClient : BaseClient<IFileTransferService>, IFileTransferService
    {
        /// <summary>
        /// Looks up the binding and the endpoint by these configuration names and chains to the
        /// explicit constructor below.
        /// </summary>
        public FileTransferClient(string userName = null)
            : this(Сonfigurator.Bindings["NetTcpBinding_IFileTransferService"],
                Сonfigurator.GetEndpoint("FileTransferService"), userName)
        { }

        /// <summary>
        /// Passes the inherited DefaulRequestCount as the request count, so every
        /// FileTransferClient is built with the same count whichever constructor is used.
        /// </summary>
        public FileTransferClient(Binding binding, EndpointAddress endpoint, string userName = null)
            : base(binding, endpoint, userName, DefaulRequestCount)
        { }

        public LicenseInfoAfterCheck CheckLicense(LicenseContent licenseContent)
        {
            // Stamps the current session id into the license content before sending;
            // GetLicenseConstraints and UpdateLicense do the same with their LicenseContent.
            licenseContent.SessionId = SessionInfo.Current.SessionId;
            var licenseInfo = Run(servise => servise.CheckLicense(licenseContent));
            return licenseInfo;
        }

        public FileStreamData GetEnvelopeRecordContent(EnvelopeRecordContentRequest request)
        {
            request.SessionId = SessionInfo.Current.SessionId;
            return Run(service => service.GetEnvelopeRecordContent(request));
        }

        public FileStreamData GetExportFile(NetworkRequest request)
        {
            // Same session stamping as the other NetworkRequest method, GetLicenseFile.
            request.SessionId =SessionInfo.Current.SessionId;
            return Run(service => service.GetExportFile(request));
        }

        public LicenseInfoAfterCheck GetLicenseConstraints(LicenseContent licenseContent)
        {
            licenseContent.SessionId = SessionInfo.Current.SessionId;
            var licenseInfo = Run(servise => servise.GetLicenseConstraints(licenseContent));
            return licenseInfo;
        }

        public FileStreamDataCollection GetLicenseFile(NetworkRequest request)
        {
            request.SessionId = SessionInfo.Current.SessionId;
            return Run(service => service.GetLicenseFile(request));
        }

        /// <summary>
        /// Takes no request object, so unlike the methods around it no session id is attached to
        /// this call.
        /// </summary>
        public FileStreamData GetNetworkStructureReport()
        {
            return Run(service => service.GetNetworkStructureReport());  
        }

        public void NotifyReceiptArrived(ReceiptEnvelopeInformation information)
        {
            // The receipt information is logged under "ServerInteraction" before Run is called, so
            // the entry is written even when the service call then fails.
            WinNccLogger.WriteMethodParameters(information, "ServerInteraction");
            Run(service => service.NotifyReceiptArrived(information));
        }

        /// <summary>
        /// This method and the two that follow forward their argument as received, with neither a
        /// session id nor logging.
        /// </summary>
        public void ProcessSoftwareUpdate(SoftwareUpdateFileContainer request)
        {
            Run(service => service.ProcessSoftwareUpdate(request));
        }

        public void ReceiveImport(NetworkInteractionData message)
        {
            Run(service => service.ReceiveImport(message));
        }

        public void ReceiveIncomingPackage(IncomingPackageData package)
        {
            Run(service => service.ReceiveIncomingPackage(package));
        }

        public LicenseUpdateResult UpdateLicense(LicenseContent request)
        {
            // Unlike CheckLicense, the result is returned as a LicenseUpdateResult rather than a
            // LicenseInfoAfterCheck.
            request.SessionId = SessionInfo.Current.SessionId;
            return Run(servise => servise.UpdateLicense(request));
        }
    }
}
