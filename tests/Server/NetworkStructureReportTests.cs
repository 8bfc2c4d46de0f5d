namespace Lantevan.WinNcc.Tests.Server
{
    using System;
    using System.Linq;
    using System.ServiceModel;
    using System.Xml.Linq;
    using Lantevan.WinNcc.Contracts.Interfaces;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Server;
    using Lantevan.WinNcc.ServerAuthentication;
    using Lantevan.WinNcc.ServiceLocation;
    using Lantevan.WinNcc.Tests.Edm;
    using Unity;
    using Xunit;

    /// <summary>
    /// The network structure report as the client gets it: written by DataService.CreateNetworkStructureReport into
    /// the server's data folder (ApplicationCatalogConstants.ServerDataCatalog, which the setup creates as an installer
    /// does) and read back by FileTransferService.GetNetworkStructureReport, in the operation's context.
    /// </summary>
    public class NetworkStructureReportTests : IDisposable
    {
        private readonly EdmDatabase db = new EdmDatabase();

        public void Dispose()
        {
            db.Dispose();
        }

        [Fact]
        public void ReportHoldsTheOwnNetworkAndItsCoordinators()
        {
            int network = db.Network(true);
            db.Coordinator(network, "Report coordinator");
            // What the services' base resolves, as the server registers it.
            ServiceLocator.Current.RegisterInstance<IServerStateService>(new ServerStateService());
            ServiceLocator.Current.RegisterInstance<ILicenseContainer>(new LicenseContainer());
            ServiceLocator.Current.RegisterInstance<IUserSessionManager>(new UserSessionManager());

            new DataService().CreateNetworkStructureReport();
            XElement report;
            // The service hands the stream to its operation's context (a channel's, never opened here) to close.
            var factory = new ChannelFactory<IFileTransferService>(new BasicHttpBinding(), "http://localhost/FileTransferService");
            try
            {
                using (new OperationContextScope((IContextChannel)factory.CreateChannel()))
                using (var content = new FileTransferService().GetNetworkStructureReport().Content)
                {
                    report = XElement.Load(content);
                }
            }
            finally
            {
                factory.Abort();
            }

            Assert.Equal(network.ToString(), (string)report.Attribute("network"));
            Assert.Contains("Report coordinator", report.Elements("coordinator").Select(c => (string)c.Attribute("name")));
        }
    }
}
