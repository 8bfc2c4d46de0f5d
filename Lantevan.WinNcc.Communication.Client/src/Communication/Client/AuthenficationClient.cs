/*
 * Forwards user-account operations to the remote authentication service through BaseClient, one
 * request wrapper per method. Password change, the current-user check, login and logout use
 * RunSynchronously and block the calling thread. Creating, updating and deleting users go through
 * Run, which executes on a worker task while the waiting dialog is refreshed.
 */
using System;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.Contracts.Requests;

namespace Lantevan.WinNcc.Communication.Client
{
    public class AuthenficationClient : BaseClient<IAuthenficationService>, IAuthenficationService
    {
        /// <summary>
        /// Uses the management binding and the address stored under the AuthenficationService key
        /// in the endpoint settings file.
        /// </summary>
        public AuthenficationClient(string userName = null) 
            : this(Сonfigurator.Bindings["NetTcpBinding_INetworkManagementService"],
                   Сonfigurator.GetEndpoint("AuthenficationService"),
                   userName)
        {
        }

        public AuthenficationClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress endpoint, string userName = null) 
            : base(binding, endpoint, userName, DefaulRequestCount)
        {
        }

        public bool ChangePassword(SystemUserRequest request)
        {
            return RunSynchronously(service => service.ChangePassword(request));
        }

        /// <summary>
        /// The void lambda selects Run(Action), which, unlike Run&lt;TReturnType&gt;, neither logs
        /// nor catches, so failures and cancellation reach the caller.
        /// </summary>
        public void CreateSystemUser(SystemUserRequest request)
        {
            Run(service => service.CreateSystemUser(request));
        }

        public void DeleteSystemUser(BatchRequest<string> request)
        {
            Run(service => service.DeleteSystemUser(request));
        }

        public bool EnsureCurrentUserExists()
        {
            return RunSynchronously(service => service.EnsureCurrentUserExists());
        }

        public Guid Login(string userName, Byte[] password)
        {
            return RunSynchronously(service => service.Login(userName, password));
        }

        public void Logout(SystemUserRequest request)
        {
            RunSynchronously(service => service.Logout(request));
        }

        public void UpdateSystemUser(SystemUserRequest request)
        {
            Run(service => service.UpdateSystemUser(request));
        }
    }
}
