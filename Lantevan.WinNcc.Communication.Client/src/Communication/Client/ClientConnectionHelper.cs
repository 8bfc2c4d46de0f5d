/*
 * Drives connecting to the server. TestConnection checks that the server answers and runs the same
 * assembly version, Login repeats that check and then authenticates against a chosen host, and
 * SaveSettings rewrites the host of every stored net.tcp address. The WCF exceptions it catches
 * are mapped to TestConnectionResult values, with fault codes compared to AuthenticationResult
 * names. A successful login stores the server session id in SessionInfo, from where
 * MessageInspector sends it with later requests.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.Security;
using System.ServiceModel;
using System.ServiceModel.Security;
using Lantevan.WinNcc.Common.Client;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Core;
using Unity;

namespace Lantevan.WinNcc.Communication.Client
{
    public class ClientConnectionHelper
    {
        /// <summary>
        /// Same settings file as ClientConfigurator.
        /// </summary>
        private const string EndpointsSettingsFileName = "EndpointsSettings.config";

        /// <summary>
        /// Set by TestConnection whenever the server answers, including when the versions differ.
        /// </summary>
        public Version ServerVersion { get; set; }

        public int GetCultureLCID()
        {
            var client = new ConnectionClient<IConnectionService>();
            return client.GetCultureLCID();
        }

        public Uri GetEndpointUriWithNewHostName(EndpointAddress endpoint, string newHostName)
        {
            var uri = endpoint.Uri;
            return new Uri(string.Format("{0}://{1}:{2}{3}", uri.Scheme, newHostName, uri.Port, uri.AbsolutePath));
        }

        public string GetHostName()
        {
            var clientInfo = ServiceLocator.Current.Resolve<IClientConfigurator>();
            // Takes the host from the DataService address in the settings file, which SaveSettings
            // sets for all net.tcp endpoints at once.
            var hostName = clientInfo.GetEndpoint("DataService");
            return hostName.Uri.Host;
        }

        public TestConnectionResult Login(string hostName, string userName, SecureString password, out string message)
        {
            message = null;
            TestConnectionResult connection = TestConnection();
            // A failed connection or version mismatch is returned as it is, before any credentials
            // are sent.
            if (connection != TestConnectionResult.Success)
            {
                return connection;
            }
            
            var client = new AuthenficationClient(userName);
            // Only the host is replaced; port and path come from the configured
            // AuthenficationService address, and the identity uses the same DNS name the
            // configurator uses.
            client.Endpoint.Address = new EndpointAddress(GetEndpointUriWithNewHostName(client.Endpoint.Address,
                                                                              hostName),
                                                          EndpointIdentity.CreateDnsIdentity("WinNCC"));
        
            Guid result;

            // Catch order matters: FaultException and MessageSecurityException both derive from
            // CommunicationException, so the general catch below sees only other communication
            // failures.
            try
            {
                result = client.Login(userName, HashProvider.GetBytesFromSecureString(password));
                // MessageInspector reads this id for every later request.
                SessionInfo.Current.SetServerSessionId(result);
                password.Clear();
            }
            catch (FaultException exception)
            {
                WinNccLogger.WriteError(exception, "ServerInteraction");
                // Only detailed faults yield text; a plain fault code leaves message null.
                message = GetExceptionMessage(exception);
                return GetConnectionResultForFaultException(exception);
            }
            catch (MessageSecurityException exception)
            {
                WinNccLogger.WriteError(exception, "ServerInteraction");
                FaultException innerException = exception.InnerException as FaultException;
                // A security failure without an inner fault is reported as SecurityException.
                return GetConnectionresultForSecurityException(innerException);
            }
            catch (CommunicationException exception)
            {
                WinNccLogger.WriteError(exception, "ServerInteraction");
                return TestConnectionResult.CommunicationException;
            }
            catch (TimeoutException exception)
            {
                WinNccLogger.WriteError(exception, "ServerInteraction");
                return TestConnectionResult.TimeoutException;
            }
            return TestConnectionResult.Success;
        }

        public void SaveSettings(string hostName)
        {
            string fileName = System.IO.Path.Combine(ApplicationCatalogConstants.ClientDataCatalog, EndpointsSettingsFileName);
            var configMap = new ExeConfigurationFileMap { ExeConfigFilename = fileName };
            var config = ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.None);
            var newEndpoints = new Dictionary<string, string>();
            foreach (KeyValueConfigurationElement element in config.AppSettings.Settings)
            {
                if (!element.Value.StartsWith("net.tcp://")) continue;
                var oldKey = element.Key;
                var builder = new UriBuilder(element.Value);
                builder.Host = hostName;
                newEndpoints.Add(oldKey, builder.ToString());
            }

            // Replacements are collected first and applied after the loop, so the settings
            // collection isn't modified while it is enumerated; Remove then Add swaps each value
            // under the same key.
            foreach (var item in newEndpoints)
            {
                config.AppSettings.Settings.Remove(item.Key);
                config.AppSettings.Settings.Add(item.Key, item.Value);
            }

            ConfigurationManager.RefreshSection("appSettings");
            // Modified mode writes only changed settings back to the file; clients created
            // afterwards pick up the new host because GetEndpoint rereads the file.
            config.Save(ConfigurationSaveMode.Modified);
        }

        public TestConnectionResult TestConnection()
        {
            var client = new ConnectionClient<IConnectionService>();
            
            try
            {
                ServerVersion = client.GetServerAssemblyVersion();
            }
            catch (FaultException exception)
            {
                WinNccLogger.WriteError(exception, "ServerInteraction");
                return GetConnectionResultForFaultException(exception);
            }
            catch (CommunicationException exception)
            {
                // Unlike the other failures, a communication failure is logged only as a warning
                // with its message.
                WinNccLogger.WriteWarning(exception.Message, "ServerInteraction");
                return TestConnectionResult.CommunicationException;
            }
            catch (TimeoutException exception)
            {
                WinNccLogger.WriteError(exception, "ServerInteraction");
                return TestConnectionResult.TimeoutException;
            }

            Version assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
            if (assemblyVersion != ServerVersion)
            {
                string message =
                    string.Format(
                                  "Версия клиентского приложения \"{0}\" ViPNet Центр управления сетью не соответствует версии серверного приложения \"{1}\". Установите приложения одной и той же версии.",
                                  assemblyVersion, ServerVersion);
                WinNccLogger.WriteError(message, "Authentication");
                return TestConnectionResult.IncorrectBuildVersion;
            }
            return TestConnectionResult.Success;
        }

        private TestConnectionResult GetConnectionResultForFaultException(FaultException exception)
        {
            if (exception.Code != null)
            {
                // Fault codes are matched by name against the AuthenticationResult member names;
                // any other or missing code counts as a communication failure.
                if (exception.Code.Name == AuthenticationResult.UsersSessionExists.ToString())
                {
                    return TestConnectionResult.UsersSesionExists;
                }
                if (exception.Code.Name == AuthenticationResult.AuthenticationFailed.ToString())
                {
                    return TestConnectionResult.SecurityException;
                }
            }
            return TestConnectionResult.CommunicationException;
        }

        private TestConnectionResult GetConnectionresultForSecurityException(FaultException exception)
        {
            if (exception != null && exception.Code != null && exception.Code.Name == AuthenticationResult.UsersSessionExists.ToString())
            {
                return TestConnectionResult.UsersSesionExists;
            }
            return TestConnectionResult.SecurityException;
        }
        
        private string GetExceptionMessage(Exception ex)
        {
            // Only FaultException<ExceptionDetail> carries server details; the loop follows
            // InnerException to the deepest detail and returns its message.
            var faultException = ex as FaultException<ExceptionDetail>;
            if (faultException == null) return null;

            var detail = faultException.Detail;
            if (detail == null) return null;

            while (detail.InnerException != null)
            {
                detail = detail.InnerException;
            }

            return detail.Message;
        }
    }
}
