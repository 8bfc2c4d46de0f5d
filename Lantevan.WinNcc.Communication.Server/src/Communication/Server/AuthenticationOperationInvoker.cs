using System;
using System.Net;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using System.Data;
using Stubs.SqlServer;

using Unity;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.ServerAuthentication;
using Lantevan.WinNcc.ServiceLocation;

namespace Lantevan.WinNcc.Communication.Server
{
    public sealed class AuthenticationOperationInvoker : IOperationInvoker
    {
        #region Fields

        /// <summary>
        /// Name of the bindings of the local endpoints where named pipes are missing (Mono): net.tcp on a loopback address.
        /// </summary>
        public const string LocalTcpBindingName = "LocalNetTcpBinding";

        internal static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;

        private readonly IOperationInvoker innerInvoker;

        private readonly ISecurityUserProcessor securityUserProcessor;

        #endregion // Fields

        #region Constructors

        public AuthenticationOperationInvoker(IOperationInvoker innerInvoker)
        {
            this.innerInvoker = innerInvoker;

            this.securityUserProcessor = ServiceLocator.Current.Resolve<ISecurityUserProcessor>();
        }

        #endregion // Constructors

        #region IOperationInvoker implementation

        /// <summary>
        /// Indicates whether the invoked method is synchronous.
        /// </summary>
        public bool IsSynchronous
        {
            get { return innerInvoker.IsSynchronous; }
        }

        /// <summary>
        /// Creates an array of objects to use while invoking a method.
        /// </summary>
        public object[] AllocateInputs()
        {
            return innerInvoker.AllocateInputs();
        }

        /// <summary>
        /// Invokes a method.
        /// </summary>
        public object Invoke(object instance, object[] inputs, out object[] outputs)
        {
            ValidateUsersSession();

            return innerInvoker.Invoke(instance, inputs, out outputs);
        }

        /// <summary>
        /// Invokes a method.
        /// </summary>
        public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state)
        {
            ValidateUsersSession();

            return innerInvoker.InvokeBegin(instance, inputs, callback, state);
        }

        /// <summary>
        /// Invokes a method.
        /// </summary>
        public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result)
        {
            ValidateUsersSession();

            return innerInvoker.InvokeEnd(instance, out outputs, result);
        }

        #endregion

        #region Class methods

        /// <summary>
        /// Check if authentication succeeded.
        /// </summary>
        /// <param name="result">Authentication result</param>
        /// <returns>True if authentication succeeded; Otherwise, false.</returns>
        private static bool IsAuthenticated(AuthenticationResult result)
        {
            return result == AuthenticationResult.AuthenticationSucceeded;
        }

        /// <summary>
        /// Проверяет, выполняется ли данная операция внутри сервиса FileTransferService,
        /// Выполняется ли данная операция при автоматическом обновлении клиентских приложений
        /// </summary>
        /// <returns>True - если операция выполняется в файловом сервисе
        ///          False - в противном случае
        /// </returns>
        private static bool IsInsideFileTranferService()
        {
            var contractName = OperationContext.Current.EndpointDispatcher.ContractName;

            return string.Equals(contractName, typeof (IFileTransferService).Name);
        }

        /// <summary>
        /// Проверяет является ли данное соединение локальным net.pipe
        /// </summary>
        /// <returns>True - если соединение выполнено через net.pipe
        ///          False - в противном случае
        /// </returns>
        private static bool IsLocalConnectionByNetPipe()
        {
            var dispatcher = OperationContext.Current.EndpointDispatcher;
            var uri = dispatcher.EndpointAddress.Uri;
            IPAddress address;

            // On Mono the local endpoints are net.tcp listening on a loopback address only.
            return string.Equals(uri.Scheme, "net.pipe")
                || (IsMono && dispatcher.ChannelDispatcher.BindingName == LocalTcpBindingName
                    && IPAddress.TryParse(uri.Host, out address) && IPAddress.IsLoopback(address));
        }

        /// <summary>
        /// Проверка присутствия у пользователя сессии в случае, когда она требуется.
        /// </summary>
        /// <exception cref="FaultException">Генерирует, в случае, когда у пользователя отсутствует сессия.</exception>
        private void ValidateUsersSession()
        {
            AuthenticationResult result;
            try
            {
                if (IsLocalConnectionByNetPipe())
                {
                    //для локальных клиентов (в том числе и для тестов) с ролью Tester не нужно за(в)крывать сессию, 
                    //т.к. в тестах, которые запускают виндовую сборку, у клиента нет прав создать сессию (по-крайней мере на данный момент)
                    return;
                }

                Guid sessionId = OperationContext.Current.IncomingMessageHeaders.GetHeader<Guid>("SessionId", "lantevan");
                Guid serverSessionId = OperationContext.Current.IncomingMessageHeaders.GetHeader<Guid>("ServerSessionId", "lantevan");
                
                if (IsInsideFileTranferService())
                {
                    // В случае если данная операция выполняется в рамках сервиса FileTransferService,
                    // то разрешаем ее выполнение только для таких пользователей, которые имеют сессию Техник

                    result = securityUserProcessor.ValidateSystemUserSession(sessionId, serverSessionId, null);
                }
                else
                {
                    string login = ServiceLocator.Current.Resolve<IUserSessionManager>().GetCallerLogin();

                    result = securityUserProcessor.ValidateSystemUserSession(sessionId, serverSessionId, login);
                }
            }
            catch (Exception exception)
            {
                if (exception is EntityException && exception.InnerException is SqlException)
                {
                    // Исключение генерируется в случае, когда к базе подключился другой клиент
                    // и нужно произвести вход системы с ролью Техник; сессия не проверена, поэтому вызов отклоняется
                    result = AuthenticationResult.UsersSessionInvalid;
                }
                else
                {
                    WinNccLogger.WriteError(exception, "Authentication");
                    throw Refusal(new FaultException(Properties.Resources.AutentificationFailed, new FaultCode(AuthenticationResult.UsersSessionInvalid.ToString())));
                }
            }

            if (!IsAuthenticated(result))
            {
                var fault = new FaultException(Properties.Resources.UserAuthenticationFailed, new FaultCode(result.ToString()));
                WinNccLogger.WriteError(fault, "Authentication");
                throw Refusal(fault);
            }
        }

        /// <summary>
        /// The refusal as thrown to the dispatcher. Mono's dispatcher replies only to an exception wrapped as a service
        /// method's own (in a TargetInvocationException, as reflection throws it; any other it drops without a reply), and
        /// keeps the code of its fault only for a fault of the operation's contracts: there the refusal goes as the
        /// ExceptionDetail fault that <see cref="AuthenticationOperationBehaviorAttribute"/> adds to them.
        /// </summary>
        private static Exception Refusal(FaultException fault)
        {
            return IsMono ? new TargetInvocationException(new FaultException<ExceptionDetail>(new ExceptionDetail(fault), fault.Reason, fault.Code)) : fault;
        }

        #endregion // Class methods
    }
}
