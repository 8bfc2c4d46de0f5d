/*
 * The constructor builds five WCF bindings: net.tcp for network management, file transfer and
 * notifications, plus local bindings for network management and file transfer. It exposes them
 * through Bindings by endpoint key. Each binding goes to WcfHelper.UpdateSecurityBindingElement
 * together with the timestamp validity read from appSettings, and the returned binding is the one
 * stored. GetAdress resolves endpoint addresses from appSettings and, on Mono, remaps local keys
 * to their tcp counterparts. Behaviors is created but this class adds nothing to it.
 */
using Lantevan.WinNcc.Communication.Server;
using Lantevan.WinNcc.Core;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Security;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

namespace Lantevan.WinNcc.Hosting
{
    /// <summary>
    /// Класс, конфигурирующий службу.
    /// </summary>
    public class ServiceConfigurator : Contracts.Interfaces.IServiceConfigurator
    {
        /// <summary>
        /// Конструктор, инициализирующий список биндингов с поддержкой авторизации.
        /// </summary>
        public ServiceConfigurator()
        {
            // Every assignment below uses the indexer, so reusing a key would silently replace the
            // earlier binding instead of throwing.
            Bindings = new Dictionary<string, Binding>();
            Behaviors = new Dictionary<string, ServiceMetadataBehavior>();

            // The network management binding is buffered, with one-hour send and receive timeouts
            // and at most 50 connections.
            NetTcpBinding tcpNetworkManagementService = new NetTcpBinding();
            tcpNetworkManagementService.PortSharingEnabled = false;
            tcpNetworkManagementService.CloseTimeout = TimeSpan.FromMinutes(1);
            tcpNetworkManagementService.OpenTimeout = TimeSpan.FromMinutes(1);
            tcpNetworkManagementService.ReceiveTimeout = TimeSpan.FromHours(1);
            tcpNetworkManagementService.SendTimeout = TimeSpan.FromHours(1);
            tcpNetworkManagementService.TransactionFlow = false;
            tcpNetworkManagementService.TransferMode = TransferMode.Buffered;
            tcpNetworkManagementService.TransactionProtocol = TransactionProtocol.OleTransactions;
            tcpNetworkManagementService.HostNameComparisonMode = HostNameComparisonMode.StrongWildcard;
            tcpNetworkManagementService.ListenBacklog = 10;
            tcpNetworkManagementService.MaxBufferPoolSize = 524288;
            // With buffered transfer WCF requires MaxBufferSize to equal MaxReceivedMessageSize,
            // so both are 100,000,000 bytes (about 95 MiB).
            tcpNetworkManagementService.MaxBufferSize = 100000000;
            tcpNetworkManagementService.MaxConnections = 50;
            tcpNetworkManagementService.MaxReceivedMessageSize = 100000000;
            tcpNetworkManagementService.ReaderQuotas.MaxDepth = 32;
            // String content is not limited separately; a single string is still bounded by the
            // 100,000,000-byte message limit.
            tcpNetworkManagementService.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            tcpNetworkManagementService.ReaderQuotas.MaxArrayLength = 100000000;
            tcpNetworkManagementService.ReaderQuotas.MaxBytesPerRead = 4096;
            tcpNetworkManagementService.ReaderQuotas.MaxNameTableCharCount = 16384;
            // On Mono this binding keeps every size and timeout limit above but runs with no
            // security and no reliable session.
            if (IsMono)
            {
                tcpNetworkManagementService.Security.Mode = SecurityMode.None;
            }
            else
            {
            // The reliable session is unordered, so messages may be delivered out of order. It
            // survives up to one hour without activity.
            tcpNetworkManagementService.ReliableSession.Ordered = false;
            tcpNetworkManagementService.ReliableSession.InactivityTimeout = TimeSpan.FromHours(1);
            tcpNetworkManagementService.ReliableSession.Enabled = true;
            tcpNetworkManagementService.Security.Mode = SecurityMode.Message;
            tcpNetworkManagementService.Security.Transport.ProtectionLevel = ProtectionLevel.EncryptAndSign;
            // Message security with user name credentials carries the user name and password
            // inside each message; WCF requires the service to present a certificate for this
            // mode.
            tcpNetworkManagementService.Security.Message.ClientCredentialType = MessageCredentialType.UserName;
            }
            // GetTimestampValidityMessage is called anew for each binding, so every binding
            // re-reads the setting from appSettings.
            Bindings["NetTcpBinding_INetworkManagementService"] = WcfHelper.UpdateSecurityBindingElement(tcpNetworkManagementService, GetTimestampValidityMessage());
            
            NetTcpBinding tcpFileTransferService = new NetTcpBinding();
            tcpFileTransferService.PortSharingEnabled = false;
            tcpFileTransferService.CloseTimeout = TimeSpan.FromMinutes(1);
            tcpFileTransferService.OpenTimeout = TimeSpan.FromMinutes(1);
            tcpFileTransferService.ReceiveTimeout = TimeSpan.FromHours(1);
            tcpFileTransferService.SendTimeout = TimeSpan.FromHours(1);
            tcpFileTransferService.TransactionFlow = false;
            // Streamed transfer lets large file bodies pass without being held whole in memory.
            // WCF streaming cannot be combined with message security or reliable sessions, which
            // is why this binding uses transport security and no session.
            tcpFileTransferService.TransferMode = TransferMode.Streamed;
            tcpFileTransferService.TransactionProtocol = TransactionProtocol.OleTransactions;
            tcpFileTransferService.HostNameComparisonMode = HostNameComparisonMode.StrongWildcard;
            tcpFileTransferService.ListenBacklog = 10;
            // A pool size of 0 disables buffer pooling for this binding.
            tcpFileTransferService.MaxBufferPoolSize = 0;
            // In streamed mode only the message headers are buffered, so this limit applies to
            // headers, not to file contents.
            tcpFileTransferService.MaxBufferSize = int.MaxValue;
            tcpFileTransferService.MaxConnections = 50;
            // long.MaxValue removes any practical limit on the size of a streamed file.
            tcpFileTransferService.MaxReceivedMessageSize = long.MaxValue;
            tcpFileTransferService.ReaderQuotas.MaxDepth = 32;
            tcpFileTransferService.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            tcpFileTransferService.ReaderQuotas.MaxArrayLength = int.MaxValue;
            tcpFileTransferService.ReaderQuotas.MaxBytesPerRead = 4096;
            tcpFileTransferService.ReaderQuotas.MaxNameTableCharCount = 16384;
            if (IsMono)
            {
                tcpFileTransferService.Security.Mode = SecurityMode.None;
            }
            else
            {
            // Transport security encrypts and signs the TCP stream itself. With
            // ClientCredentialType None the client does not authenticate at this level.
            tcpFileTransferService.Security.Mode = SecurityMode.Transport;
            tcpFileTransferService.Security.Transport.ProtectionLevel = ProtectionLevel.EncryptAndSign;
            tcpFileTransferService.Security.Transport.ClientCredentialType = TcpClientCredentialType.None;
            }
            Bindings["NetTcpBinding_IFileTransferService"] = WcfHelper.UpdateSecurityBindingElement(tcpFileTransferService, GetTimestampValidityMessage());

            // The notification binding matches the network management one except for its timeouts:
            // 10 minutes to open, 10 minutes to receive and 5 minutes to send.
            NetTcpBinding tcpNotificationService = new NetTcpBinding();
            tcpNotificationService.PortSharingEnabled = false;
            tcpNotificationService.CloseTimeout = TimeSpan.FromMinutes(1);
            tcpNotificationService.OpenTimeout = TimeSpan.FromMinutes(10);
            tcpNotificationService.ReceiveTimeout = TimeSpan.FromMinutes(10);
            tcpNotificationService.SendTimeout = TimeSpan.FromMinutes(5);
            tcpNotificationService.TransactionFlow = false;
            tcpNotificationService.TransferMode = TransferMode.Buffered;
            tcpNotificationService.TransactionProtocol = TransactionProtocol.OleTransactions;
            tcpNotificationService.HostNameComparisonMode = HostNameComparisonMode.StrongWildcard;
            tcpNotificationService.ListenBacklog = 10;
            tcpNotificationService.MaxBufferPoolSize = 524288;
            tcpNotificationService.MaxBufferSize = 100000000;
            tcpNotificationService.MaxConnections = 50;
            tcpNotificationService.MaxReceivedMessageSize = 100000000;
            tcpNotificationService.ReaderQuotas.MaxDepth = 32;
            tcpNotificationService.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            tcpNotificationService.ReaderQuotas.MaxArrayLength = 100000000;
            tcpNotificationService.ReaderQuotas.MaxBytesPerRead = 4096;
            tcpNotificationService.ReaderQuotas.MaxNameTableCharCount = 16384;
            if (IsMono)
            {
                tcpNotificationService.Security.Mode = SecurityMode.None;
            }
            else
            {
            // The same unordered reliable session and user-name message security are used as for
            // network management.
            tcpNotificationService.ReliableSession.Ordered = false;
            tcpNotificationService.ReliableSession.InactivityTimeout = TimeSpan.FromHours(1);
            tcpNotificationService.ReliableSession.Enabled = true;
            tcpNotificationService.Security.Mode = SecurityMode.Message;
            tcpNotificationService.Security.Transport.ProtectionLevel = ProtectionLevel.EncryptAndSign;
            tcpNotificationService.Security.Message.ClientCredentialType = MessageCredentialType.UserName;
            }
            Bindings["NetTcpBinding_INotificationService"] = WcfHelper.UpdateSecurityBindingElement(tcpNotificationService, GetTimestampValidityMessage());

            // The local network management binding never times out while idle (ReceiveTimeout is
            // TimeSpan.MaxValue) and allows 10 connections instead of the 50 allowed over tcp.
            NetNamedPipeBinding pipeNetworkManagementService = new NetNamedPipeBinding();
            pipeNetworkManagementService.CloseTimeout = TimeSpan.FromMinutes(1);
            pipeNetworkManagementService.OpenTimeout = TimeSpan.FromMinutes(1);
            pipeNetworkManagementService.ReceiveTimeout = TimeSpan.MaxValue;
            pipeNetworkManagementService.SendTimeout = TimeSpan.FromMinutes(10);
            pipeNetworkManagementService.TransactionFlow = false;
            pipeNetworkManagementService.TransferMode = TransferMode.Buffered;
            pipeNetworkManagementService.TransactionProtocol = TransactionProtocol.OleTransactions;
            pipeNetworkManagementService.HostNameComparisonMode = HostNameComparisonMode.StrongWildcard;
            pipeNetworkManagementService.MaxBufferPoolSize = 524288;
            pipeNetworkManagementService.MaxBufferSize = 100000000;
            pipeNetworkManagementService.MaxConnections = 10;
            pipeNetworkManagementService.MaxReceivedMessageSize = 100000000;
            pipeNetworkManagementService.ReaderQuotas.MaxDepth = 32;
            pipeNetworkManagementService.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            pipeNetworkManagementService.ReaderQuotas.MaxArrayLength = 100000000;
            pipeNetworkManagementService.ReaderQuotas.MaxBytesPerRead = 4096;
            pipeNetworkManagementService.ReaderQuotas.MaxNameTableCharCount = 16384;
            // Both security mode and protection level are None, so local traffic carries no
            // authentication or encryption at the binding level.
            pipeNetworkManagementService.Security.Mode = NetNamedPipeSecurityMode.None;
            pipeNetworkManagementService.Security.Transport.ProtectionLevel = ProtectionLevel.None;
            // LocalBinding runs before UpdateSecurityBindingElement, so on Mono the tcp
            // replacement, not the pipe binding, is what gets updated and stored.
            Bindings["NetNamedPipeBinding_INetworkManagementService"] = WcfHelper.UpdateSecurityBindingElement(LocalBinding(pipeNetworkManagementService), GetTimestampValidityMessage());

            NetNamedPipeBinding pipeFileTransferService = new NetNamedPipeBinding();
            pipeFileTransferService.CloseTimeout = TimeSpan.FromMinutes(1);
            pipeFileTransferService.OpenTimeout = TimeSpan.FromMinutes(1);
            pipeFileTransferService.ReceiveTimeout = TimeSpan.MaxValue;
            pipeFileTransferService.SendTimeout = TimeSpan.FromMinutes(5);
            pipeFileTransferService.TransactionFlow = false;
            // Unlike the tcp file transfer binding, this local one is buffered, so each local
            // transfer is limited to 100,000,000 bytes in one message.
            pipeFileTransferService.TransferMode = TransferMode.Buffered;
            pipeFileTransferService.TransactionProtocol = TransactionProtocol.OleTransactions;
            pipeFileTransferService.HostNameComparisonMode = HostNameComparisonMode.StrongWildcard;
            pipeFileTransferService.MaxBufferPoolSize = 524288;
            pipeFileTransferService.MaxBufferSize = 100000000;
            pipeFileTransferService.MaxConnections = 10;
            pipeFileTransferService.MaxReceivedMessageSize = 100000000;
            pipeFileTransferService.ReaderQuotas.MaxDepth = 32;
            pipeFileTransferService.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            pipeFileTransferService.ReaderQuotas.MaxArrayLength = 100000000;
            pipeFileTransferService.ReaderQuotas.MaxBytesPerRead = 4096;
            pipeFileTransferService.ReaderQuotas.MaxNameTableCharCount = 16384;
            // The stored entry is again the result of LocalBinding, so its type depends on the
            // runtime.
            pipeFileTransferService.Security.Mode = NetNamedPipeSecurityMode.None;
            pipeFileTransferService.Security.Transport.ProtectionLevel = ProtectionLevel.None;
            Bindings["NetNamedPipeBinding_IFileTransferService"] = WcfHelper.UpdateSecurityBindingElement(LocalBinding(pipeFileTransferService), GetTimestampValidityMessage());
        }

        /// <summary>
        /// Mono's WCF has no reliable sessions, no message or transport security for net.tcp and no named pipes.
        /// </summary>
        private static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;

        /// <summary>
        /// Created empty in the constructor and never filled by this class; the private setter
        /// keeps callers from replacing the dictionary.
        /// </summary>
        public IDictionary<string, ServiceMetadataBehavior> Behaviors { get; private set; }

        /// <summary>
        /// Holds exactly the five keys set in the constructor; the private setter stops callers
        /// replacing the dictionary, though they can still change its entries.
        /// </summary>
        public IDictionary<string, Binding> Bindings { get; private set; }

        /// <summary>
        /// Always true, so every consumer of this configurator is told authentication is in use, on
        /// Mono as well.
        /// </summary>
        public bool UseAuthenthication
        {
            get
           {
                return true;
           }
        }

        /// <summary>
        /// The key is looked up in appSettings as given; a key that is not present yields null, not
        /// an exception.
        /// </summary>
        public string GetAdress(string key)
        {
            // On Mono the local endpoints (*_pipe) are served on the loopback net.tcp addresses *_local.
            if (IsMono && key.EndsWith("_pipe"))
            {
                // Only the last five characters are replaced; for example "Files_pipe" becomes
                // "Files_local", while a key that merely contains "_pipe" elsewhere is left
                // unchanged.
                key = key.Substring(0, key.Length - "_pipe".Length) + "_local";
            }

            return ConfigurationManager.AppSettings[key];
        }

        /// <summary>
        /// The binding of a local endpoint: the named pipe binding; on Mono, which has no named pipes, net.tcp with the
        /// same settings and security None, named <see cref="AuthenticationOperationInvoker.LocalTcpBindingName"/>, so
        /// that the endpoint is served without a session as the pipes are.
        /// </summary>
        private static Binding LocalBinding(NetNamedPipeBinding pipe)
        {
            // Off Mono the same pipe binding instance is returned, so its settings reach the
            // caller untouched.
            if (!IsMono)
            {
                return pipe;
            }

            // Only the listed settings are carried over from the pipe binding. A name is given so
            // the local tcp endpoints can be recognised by that binding name.
            return new NetTcpBinding(SecurityMode.None)
            {
                Name = AuthenticationOperationInvoker.LocalTcpBindingName,
                CloseTimeout = pipe.CloseTimeout,
                OpenTimeout = pipe.OpenTimeout,
                ReceiveTimeout = pipe.ReceiveTimeout,
                SendTimeout = pipe.SendTimeout,
                TransferMode = pipe.TransferMode,
                HostNameComparisonMode = pipe.HostNameComparisonMode,
                MaxBufferPoolSize = pipe.MaxBufferPoolSize,
                MaxBufferSize = pipe.MaxBufferSize,
                MaxConnections = pipe.MaxConnections,
                MaxReceivedMessageSize = pipe.MaxReceivedMessageSize,
                ReaderQuotas = pipe.ReaderQuotas
            };
        }

        /// <summary>
        /// Reads the validity window, in whole minutes, that is passed to
        /// WcfHelper.UpdateSecurityBindingElement for every binding.
        /// </summary>
        private TimeSpan GetTimestampValidityMessage()
        {
            int minutes;
            string setting = ConfigurationManager.AppSettings["TimestampValidityMessage"];

            // "15" gives 15 minutes. A missing, empty, non-numeric or out-of-int-range setting
            // fails TryParse and falls through to 60 minutes. "-5" parses and yields a negative
            // span, which is passed on unchanged.
            if (Int32.TryParse(setting, out minutes))
                return TimeSpan.FromMinutes(minutes);

            return TimeSpan.FromMinutes(60);
        }
    }
}
