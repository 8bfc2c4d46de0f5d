/*
 * Supplies the client's WCF settings: named NetTcp bindings and endpoint addresses. The
 * constructor first makes sure the endpoint settings file exists and carries the net.tcp addresses
 * from the application config. It then builds three bindings, each passed through
 * WcfHelper.UpdateSecurityBindingElement with the same timestamp validity. GetEndpoint rereads
 * that settings file on each call, so host changes written by ClientConnectionHelper.SaveSettings
 * take effect for clients created afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.Communication.Client
{
	public class ClientConfigurator : IClientConfigurator
	{
		/// <summary>
		/// Must match the file name ClientConnectionHelper uses, since both read and write the same
		/// settings file.
		/// </summary>
		private const string EndpointsSettingsFileName = "EndpointsSettings.config";

		public ClientConfigurator()
		{
			InitializeEndpointSettings();

			Bindings = new Dictionary<string, Binding>();
			
			// Buffered, message-level security with user-name credentials and an unordered
			// reliable session; messages and arrays are capped at 100,000,000.
			var managementBinding = new NetTcpBinding
			{
				PortSharingEnabled = false,
				CloseTimeout = TimeSpan.FromMinutes(100),
				OpenTimeout = TimeSpan.FromSeconds(2500),
				ReceiveTimeout = TimeSpan.FromHours(1),
				SendTimeout = TimeSpan.FromHours(1),
				TransactionFlow = false,
				TransferMode = TransferMode.Buffered,
				TransactionProtocol = TransactionProtocol.OleTransactions,
				HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
				ListenBacklog = 10,
				MaxBufferPoolSize = 524288,
				MaxBufferSize = 100000000,
				MaxConnections = 50,
				MaxReceivedMessageSize = 100000000,
				ReaderQuotas =
				{
					MaxDepth = 32,
					MaxStringContentLength = int.MaxValue,
					MaxArrayLength = 100000000,
					MaxBytesPerRead = 4096,
					MaxNameTableCharCount = 16384
				},
				ReliableSession =
				{
					Ordered = false,
					InactivityTimeout = TimeSpan.FromHours(1),
					Enabled = true
				},
				Security =
				{
					Mode = SecurityMode.Message,
					Transport = {ProtectionLevel = ProtectionLevel.EncryptAndSign},
					Message = {ClientCredentialType = MessageCredentialType.UserName}
				}
			};
			// The dictionary keys are the lookup names clients pass to Bindings, e.g.
			// AuthenficationClient reads this one.
			Bindings["NetTcpBinding_INetworkManagementService"] = WcfHelper.UpdateSecurityBindingElement(managementBinding, GetTimestampValidityMessage());

			// Streamed transfer with transport security and no client credential; the received
			// size is bounded only by long.MaxValue and no buffer pool is kept.
			var binaryBinding = new NetTcpBinding
			{
				PortSharingEnabled = false,
				CloseTimeout = TimeSpan.FromMinutes(1),
				OpenTimeout = TimeSpan.FromMinutes(1),
				ReceiveTimeout = TimeSpan.FromHours(1),
				SendTimeout = TimeSpan.FromHours(1),
				TransactionFlow = false,
				TransferMode = TransferMode.Streamed,
				TransactionProtocol = TransactionProtocol.OleTransactions,
				HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
				ListenBacklog = 10,
				MaxBufferPoolSize = 0,
				MaxBufferSize = int.MaxValue,
				MaxConnections = 50,
				MaxReceivedMessageSize = long.MaxValue,
				ReaderQuotas =
				{
					MaxDepth = 32,
					MaxStringContentLength = int.MaxValue,
					MaxArrayLength = int.MaxValue,
					MaxBytesPerRead = 4096,
					MaxNameTableCharCount = 16384
				},
				Security =
				{
					Mode = SecurityMode.Transport,
					Transport = { 
						ProtectionLevel = ProtectionLevel.EncryptAndSign, 
						ClientCredentialType = TcpClientCredentialType.None
					}
				}
			};
			Bindings["NetTcpBinding_IFileTransferService"] = WcfHelper.UpdateSecurityBindingElement(binaryBinding, GetTimestampValidityMessage());

			// Same security and reliable session as the management binding, but opening and
			// receiving time out after 10 seconds and sending after 5 minutes.
			var duplexBinding = new NetTcpBinding
			{
				PortSharingEnabled = false,
				CloseTimeout = TimeSpan.FromMinutes(1),
				OpenTimeout = TimeSpan.FromSeconds(10),
				ReceiveTimeout = TimeSpan.FromSeconds(10),
				SendTimeout = TimeSpan.FromMinutes(5),
				TransactionFlow = false,
				TransferMode = TransferMode.Buffered,
				TransactionProtocol = TransactionProtocol.OleTransactions,
				HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
				ListenBacklog = 10,
				MaxBufferPoolSize = 524288,
				MaxBufferSize = 100000000,
				MaxConnections = 50,
				MaxReceivedMessageSize = 100000000,
				ReaderQuotas =
				{
					MaxDepth = 32,
					MaxStringContentLength = int.MaxValue,
					MaxArrayLength = 100000000,
					MaxBytesPerRead = 4096,
					MaxNameTableCharCount = 16384
				},
				ReliableSession =
				{
					Ordered = false,
					InactivityTimeout = TimeSpan.FromHours(1),
					Enabled = true
				},
				Security =
				{
					Mode = SecurityMode.Message,
					Transport = {ProtectionLevel = ProtectionLevel.EncryptAndSign},
					Message = {ClientCredentialType = MessageCredentialType.UserName}
				}
			};
			Bindings["NetTcpBinding_INotificationService"] = WcfHelper.UpdateSecurityBindingElement(duplexBinding, GetTimestampValidityMessage());
		}

		public IDictionary<string, Binding> Bindings { get; private set; }

		public bool UseAuthenthication
		{
			// Always true, so a BaseClient using this configurator sets peer-trust certificate
			// validation.
			get { return true; }
		}

		public EndpointAddress GetEndpoint(string key, bool isCreateDnsIdentity = true)
		{
			string fileName = Path.Combine(ApplicationCatalogConstants.ClientDataCatalog, EndpointsSettingsFileName);
			var configMap = new ExeConfigurationFileMap { ExeConfigFilename = fileName };
			Configuration config = ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.None);
			// A key missing from the file makes Settings[key] null, and reading Value then throws
			// NullReferenceException.
			string uri = config.AppSettings.Settings[key].Value;
			// With isCreateDnsIdentity the address expects the server identity under a fixed DNS
			// name.
			return isCreateDnsIdentity ? 
					new EndpointAddress(new Uri(uri), EndpointIdentity.CreateDnsIdentity("WinNCC")) :
					new EndpointAddress(new Uri(uri));
		}

		private TimeSpan GetTimestampValidityMessage()
		{
			int timestampValidityMessage;
			string timestampValidityMessageString = ConfigurationManager.AppSettings["TimestampValidityMessage"];
			// Reads minutes from the application config: "30" gives 30 minutes, and a missing or
			// non-numeric value gives 60.
			return int.TryParse(timestampValidityMessageString, out timestampValidityMessage) ? 
					TimeSpan.FromMinutes(timestampValidityMessage) :
					TimeSpan.FromMinutes(60);
		}

		private void InitializeEndpointSettings()
		{
			string fileName = Path.Combine(ApplicationCatalogConstants.ClientDataCatalog, EndpointsSettingsFileName);

			if (!Directory.Exists(ApplicationCatalogConstants.ClientDataCatalog))
			{
				Directory.CreateDirectory(ApplicationCatalogConstants.ClientDataCatalog);
			}

			// A new file gets only an empty configuration/appSettings skeleton and is opened to
			// every account; an existing file is left as it is.
			if (!File.Exists(fileName))
			{
				var xmlDocument = new XmlDocument();
				xmlDocument.CreateXmlDeclaration("1.0", "utf-8", null);

				XmlElement xmlElement = xmlDocument.CreateElement("configuration");
				xmlElement.AppendChild(xmlDocument.CreateElement("appSettings"));
				xmlDocument.AppendChild(xmlElement);
				xmlDocument.Save(fileName);

				SetFileAccessControl(fileName);
			}

			var configMap = new ExeConfigurationFileMap { ExeConfigFilename = fileName };
			Configuration configFile = ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.None);

			NameValueCollection settings = ConfigurationManager.AppSettings;
			var updated = false;
			foreach(string settingsKey in settings.AllKeys
					.Where(settingsKey => settings[settingsKey].StartsWith("net.tcp://")))
			{
				var builder = new UriBuilder(settings[settingsKey]);
				if (configFile.AppSettings.Settings.AllKeys.Contains(settingsKey)) continue;
				configFile.AppSettings.Settings.Add(settingsKey, builder.ToString());
				updated = true;
			}

			// Writes back only when a key was added.
			if (updated)
			{
				configFile.Save();
			}
		}

		private void SetFileAccessControl(string fileName)
		{
			// WorldSid is the Everyone group, and the added rule allows it full control of the
			// file.
			var everybody = new SecurityIdentifier(WellKnownSidType.WorldSid, null);

			FileSecurity fileSecurity = File.GetAccessControl(fileName);

			fileSecurity.AddAccessRule(new FileSystemAccessRule(everybody, FileSystemRights.FullControl, AccessControlType.Allow));

			File.SetAccessControl(fileName, fileSecurity);
		}
	}
}
