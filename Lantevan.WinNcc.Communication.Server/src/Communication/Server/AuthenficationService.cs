/*
 * Serves authentication and system-user management calls, with one service instance per session
 * whose calls may run concurrently. Login calls Validate, which runs Authenticate under
 * sessionManager.SyncObject. It then registers the caller's SessionId header with sessionManager
 * and returns the server session id. ChangePassword, CreateSystemUser and DeleteSystemUser share
 * one reporting pattern: errors become InformationData entries, are merged in a finally block with
 * events popped from IEventsCache, and are raised through SingletonEventPublisher under the
 * session and request id. Each of their outcomes is also written as an audit record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Server;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.Journals.AuditLogging;
using Lantevan.WinNcc.ServerAuthentication;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Server;
using Unity;
using Lantevan.WinNcc.Communication.Server.Properties;

namespace Lantevan.WinNcc.Communication.Server
{
  /// <summary>
  /// Обеспечивает сервисные операции аутентификации.
  /// </summary>
  [ServiceBehavior(
    InstanceContextMode = InstanceContextMode.PerSession,
    ConcurrencyMode = ConcurrencyMode.Multiple,
    UseSynchronizationContext = false,
    MaxItemsInObjectGraph = Int32.MaxValue,
    ConfigurationName = @"AuthenficationService")]
  public sealed class AuthenficationService : BaseService, IAuthenficationService
  {
    /// <summary>
    /// Вызывается при создании нового экземпляра класса.
    /// </summary>
    public AuthenficationService()
      : base()
    { this.userProcessor = ServiceLocator.Current.Resolve<ISecurityUserProcessor>(); }

    /// <summary>
    /// Resolved once per service instance, so with per-session instancing one processor serves
    /// every call of a session.
    /// </summary>
    private readonly ISecurityUserProcessor userProcessor;

    /// <inheritdoc/>
    [AuthenticationOperationBehavior]
    public bool ChangePassword(SystemUserRequest request)
    {
      // The account whose password changes is the one bound to SessionId, whatever request.Login
      // holds.
      var userLogin = sessionManager.GetUserLoginBySession(SessionId);
      if (userLogin == null)
        throw new WinNccException(Resources.CurrentUserIsNotFoundInUserCache);

      // Holds error entries; the finally block always adds cached events and publishes the list,
      // on success as well.
      var eventsData = new List<BaseEventData>();

      try
      {
        bool result = this.userProcessor.ChangePassword(userLogin, request.OldPassword, request.NewPassword);
        // Both password buffers go to HashProvider.CleanByteArray only after the processor call,
        // which reads them.
        HashProvider.CleanByteArray(request.OldPassword);
        HashProvider.CleanByteArray(request.NewPassword);
        // A false result is a normal outcome rather than an error: it is audited as Fault and
        // logged as information, and no error event is queued.
        if (!result)
        {
          LogAuditAction(
            request.Login,
            null,
            AuditEventType.SystemUserPasswordChange,
            AuditEventState.Fault,
            null,
            DomainModel.SystemUser);

          WinNccLogger.WriteInformation(
            string.Format("У системного пользователя {0} не изменился пароль.", userLogin),
            "Authentication");
        }
        else
        {
          LogAuditAction(
            request.Login,
            null,
            AuditEventType.SystemUserPasswordChange,
            AuditEventState.Success,
            null,
            DomainModel.SystemUser);

          WinNccLogger.WriteInformation(
            string.Format("У системного пользователя {0} изменился пароль.", userLogin),
            "Authentication");
        }

        return result;
      }
      catch (Exception exception)
      {
        // The exception is not rethrown. Its message becomes an error event, and the method falls
        // through to return false once the finally block has run.
        eventsData.Add(new InformationData { MessageType = MessageType.Error, Message = exception.Message });
        WinNccLogger.WriteError(exception, "AuthenficationService");
        LogAuditAction(
            request.Login,
            null,
            AuditEventType.SystemUserPasswordChange,
            AuditEventState.Fault,
            null,
            DomainModel.SystemUser);
      }
      finally
      {
        // Runs on every path, including the early return of result, so events cached during the
        // processor call are published together with any error entry.
        var eventsFromRepo = ServiceLocator.Current.Resolve<IEventsCache>().PopEventsData();
        eventsData.AddRange(eventsFromRepo);
        SingletonEventPublisher.Instance.RaiseEvents(SessionId, request.RequestId, eventsData);
      }

      // Reached only after the catch block ran.
      return false;
    }

    /// <inheritdoc/>
    [AuthenticationOperationBehavior]
    public void CreateSystemUser(SystemUserRequest request)
    {
      var eventsData = new List<BaseEventData>();

      try
      {
        this.userProcessor.CreateSystemUser(request.Login, request.NewPassword, request.Description);
        LogAuditAction(
            request.Login,
            null,
            AuditEventType.SystemUserAddition,
            AuditEventState.Success,
            null,
            DomainModel.SystemUser);
        WinNccLogger.WriteInformation(
            string.Format("Создан системный пользователь {0}", request.Login),
            "Authentication");
      }
      catch (BusinessRuleException ex)
      {
        // A rule violation reports only its message, while the general catch below sends
        // ex.ToString().
        eventsData.Add(new InformationData { MessageType = MessageType.Error, Message = ex.Message });
        LogAuditAction(
            request.Login,
            null,
            AuditEventType.SystemUserAddition,
            AuditEventState.Fault,
            null,
            DomainModel.SystemUser);

        WinNccLogger.WriteWarning(
          string.Format("Не удалось создать системного пользователя {0}", request.Login),
          "Authentication");
        WinNccLogger.WriteError(ex, "AuthenficationService");
      }
      catch (Exception ex)
      {
        eventsData.Add(new InformationData { MessageType = MessageType.Error, Message = ex.ToString() });
        LogAuditAction(
           request.Login,
           null,
           AuditEventType.SystemUserAddition,
           AuditEventState.Fault,
           null,
           DomainModel.SystemUser);

        WinNccLogger.WriteWarning(
          string.Format("Не удалось создать системного пользователя {0}", request.Login),
          "Authentication");
        WinNccLogger.WriteError(ex, "AuthenficationService");
      }
      finally
      {
        var eventsFromRepo = ServiceLocator.Current.Resolve<IEventsCache>().PopEventsData();
        eventsData.AddRange(eventsFromRepo);
        SingletonEventPublisher.Instance.RaiseEvents(SessionId, request.RequestId, eventsData);
      }
    }

    /// <inheritdoc/>
    [AuthenticationOperationBehavior]
    public void DeleteSystemUser(BatchRequest<string> request)
    {
      // If the server block cannot be taken within the wait time, the method returns with nothing
      // deleted and nothing audited. The outer finally releases the block on every later path.
      if (!serverStateService.EnableServerBlock(
        Resources.WaitingTimoutForOperationOfDeletingUserExceedProcessWillBeCanceled, SessionId, request.RequestId))
        return;

      try
      {
        var eventsData = new List<BaseEventData>();
        List<string> DeletedAccounts = new List<string>();

        string login = string.Empty;
        try
        {
          var currLogin = sessionManager.GetUserLoginBySession(SessionId);
          // Items are lower-cased before they are compared with the caller's login. One error
          // event is added if any item matches it, however many items do.
          if (request.Any(item => item.ToLowerInvariant() == currLogin))
          {
            eventsData.Add(new InformationData { MessageType = MessageType.Error, Message = Resources.UnableToDeleteUserAccountWorkingInCurrentSession });
          }

          // Deletion stops at the first exception. Example: for [a, b, c] where b fails, a is
          // deleted, and b and c are audited as Fault.
          foreach (var item in request.Where(item => item.ToLowerInvariant() != currLogin))
          {
            // Kept so the catch block can name the account that failed.
            login = item;
            this.userProcessor.DeleteSystemUser(item);
            // Stored lower-cased because the audit loop matches requested items by their
            // lower-cased form.
            DeletedAccounts.Add(item.ToLowerInvariant());
            WinNccLogger.WriteInformation(
              string.Format("Удален системный пользователь {0}", item),
              "Authentication");
          }
        }
        catch (Exception exception)
        {
          eventsData.Add(new InformationData { MessageType = MessageType.Error, Message = exception.Message });
          WinNccLogger.WriteWarning(
            string.Format("Не удалось удалить системного пользователя {0}", login),
            "Authentication");
          WinNccLogger.WriteError(exception, "AuthenficationService");
        }
        finally
        {
          var eventsFromRepo = ServiceLocator.Current.Resolve<IEventsCache>().PopEventsData();
          eventsData.AddRange(eventsFromRepo);
          SingletonEventPublisher.Instance.RaiseEvents(SessionId, request.RequestId, eventsData);

          // Each requested item gets one audit record: Success if it reached DeletedAccounts,
          // otherwise Fault. Fault covers the caller's own login, a failed item and items skipped
          // after a failure.
          foreach (string item in request)
          {
            if (!DeletedAccounts.Contains(item.ToLowerInvariant()))
              LogAuditAction(
                item,
                null,
                AuditEventType.SystemUserDeletion,
                AuditEventState.Fault,
                null,
                DomainModel.SystemUser);
            else
              LogAuditAction(
                item,
                null,
                AuditEventType.SystemUserDeletion,
                AuditEventState.Success,
                null,
                DomainModel.SystemUser);
          }
        }
      }
      finally
      {
        // Releases the block taken at the start, even if publishing or auditing throws.
        serverStateService.ClearServerBlock();
      }
    }

    /// <inheritdoc/>
    public bool EnsureCurrentUserExists()
    {
      var userLogin = sessionManager.GetCallerLogin();

      var result = this.userProcessor.GetSystemUser(userLogin);
      // When the caller's account no longer exists, its sessions are removed under the shared lock
      // and the method returns false.
      if (result == null)
      {
        lock (sessionManager.SyncObject)
        {
          sessionManager.RemoveUsersSession(userLogin);
        }
      }

      return result != null;
    }

    /// <inheritdoc/>
    public Guid Login(string userName, byte[] password)
    {
      // Throws a FaultException for a wrong password or an error during checking. It returns
      // normally for an unknown user, so the lookup below reports UserNotFound.
      Validate(userName, password);

      // Nothing later in Login reads the password bytes, so they are cleaned as soon as they have
      // been checked.
      HashProvider.CleanByteArray(password);

      // The client must send a Guid header named SessionId in the lantevan namespace. That id is
      // what gets registered for the user.
      var sessionId = OperationContext.Current.IncomingMessageHeaders.GetHeader<Guid>("SessionId", "lantevan");

      var systemUser = this.userProcessor.GetSystemUser(userName);
      // Cистемный пользователь не найден
      if (systemUser == null)
      {
        LogAuthenticationEvent(userName, AuditEventType.Login, AuditEventState.Fault);
        throw new FaultException(
          Resources.UserAuthenticationFailed,
          new FaultCode(AuthenticationResult.UserNotFound.ToString()));
      }

      // Сессия уже есть
      if (!sessionManager.TryAddUserSession(userName, sessionId))
      {
        // TryAddUserSession returned false, so a second login for this user is refused with the
        // UsersSessionExists fault code.
        LogAuthenticationEvent(userName, AuditEventType.Login, AuditEventState.Fault);
        throw new FaultException(
          Resources.UserAuthenticationFailed,
          new FaultCode(AuthenticationResult.UsersSessionExists.ToString()));
      }

      LogAuthenticationEvent(userName, AuditEventType.Login, AuditEventState.Success);
      WinNccLogger.WriteInformation(String.Format("Cистемный пользователь {0} залогинился", userName), "Authentication");

      // The client receives the session id from sessionManager, not the header value it sent.
      return sessionManager.GetServerSessionId();
    }

    /// <inheritdoc/>
    public void Logout(SystemUserRequest request)
    {
      string userName = sessionManager.GetCallerLogin();
      // Removal, the audit record and the log line all run while holding
      // sessionManager.SyncObject, the lock that Authenticate and EnsureCurrentUserExists also
      // take.
      lock (sessionManager.SyncObject)
      {
        sessionManager.RemoveUsersSession(SessionId);

        LogAuthenticationEvent(userName, AuditEventType.Logout, AuditEventState.Success);
        WinNccLogger.WriteInformation(String.Format("Cистемный пользователь {0} разлогинился", userName), "Authentication");
      }
    }

    /// <inheritdoc/>
    [AuthenticationOperationBehavior]
    public void UpdateSystemUser(SystemUserRequest request)
    {
      // Only the description is passed on; no events are published and no audit record is written.
      this.userProcessor.UpdateSystemUser(request.UserId, request.Description);
    }

    /// <summary>
    /// Аутентифицирует пользователя по логину и паролю.
    /// </summary>
    /// <param name="userName">Логин пользователя.</param>
    /// <param name="password">Пароль пользователя.</param>
    /// <returns>Код аутентификации.</returns>
    private AuthenticationResult Authenticate(string userName, byte[] password)
    {
      AuthenticationResult result;

      // The lookup and password check run under the session lock. A missing user gives
      // UserNotFound and a wrong password gives AuthenticationFailed, and both write a Fault audit
      // record.
      lock (sessionManager.SyncObject)
      {
        var systemUser = this.userProcessor.GetSystemUser(userName);
        if (systemUser == null || !systemUser.ValidatePassword(password))
        {
          LogAuthenticationEvent(userName, AuditEventType.Login, AuditEventState.Fault);
          result = systemUser == null ? AuthenticationResult.UserNotFound : AuthenticationResult.AuthenticationFailed;
        }
        else
        {
          // Success returns from inside the lock without an audit record; Login writes the success
          // record after the session is added.
          return AuthenticationResult.AuthenticationSucceeded;
        }
      }

      return result;
    }

    /// <summary>
    /// Записывает событие аудита.
    /// </summary>
    /// <param name="userName">Логин пользователя.</param>
    /// <param name="auditEvent">Информация об аудите.</param>
    /// <param name="eventState">Состояние события.</param>
    private void LogAuthenticationEvent(string userName, AuditEventType auditEvent,
      AuditEventState eventState = AuditEventState.Success)
    {
      // A logger is resolved for each record and disposed after writing it.
      using (var logger = ServiceLocator.Current.Resolve<IAuditEventsLogger>())
      {
        logger.CreateRecord(SessionId, userName, null, DomainModel.SystemUser, auditEvent, eventState);
      }
    }

    /// <summary>
    /// Проверяет пользователя по логину и паролю.
    /// </summary>
    /// <param name="userName">Логин пользователя.</param>
    /// <param name="password">Пароль пользователя.</param>
    private void Validate(string userName, byte[] password)
    {
      AuthenticationResult authenticationResult;

      try
      {
        // Any exception from the lookup or the check is logged and replaced by a generic fault
        // with the AuthenticationFailed code, so its details do not reach the client.
        authenticationResult = Authenticate(userName, password);
      }
      catch (Exception ex)
      {
        WinNccLogger.WriteError(ex, "Authentication");
        throw new FaultException(
          Resources.AutentificationFailed,
          new FaultCode(AuthenticationResult.AuthenticationFailed.ToString()));
      }

      switch (authenticationResult)
      {
        case AuthenticationResult.AuthenticationSucceeded:
        // UserNotFound passes so that Login's own lookup raises that fault; every other
        // non-success code becomes a fault named after the code.
        case AuthenticationResult.UserNotFound:
          return;
        default:
          throw new FaultException(
            Resources.UserAuthenticationFailed,
            new FaultCode(authenticationResult.ToString()));
      }
    }
  }
}
