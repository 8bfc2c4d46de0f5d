using System;

using Lantevan.WinNcc.Communication.Server.Pipelines;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.Contracts.Requests;

using Lantevan.WinNcc.Communication.Server.Properties;

namespace Lantevan.WinNcc.Communication.Server
{
	/// <summary> 
	/// Поведение блокировки сервиса при добавлении объектов в БД
	/// </summary> 
	public class ServiceComplexBlockingBehaviour : Controller
	{
		#region Поля

		private readonly Controller inner;
		private readonly InternalLockState lockState;
		private readonly IServerStateService serverStateService;

		#endregion

		#region Конструкторы

		/// <summary> 
		/// Создает новый экземляр класса ServiceComplexBlockingBehaviour
		/// </summary> 
		/// <param name="inner">Контроллер, которому предоставляются команды при входящих запросах</param> 
		/// <param name="serverStateService">Сервис состояния сервера</param> 
		/// <param name="lockState">Триггер блокировки</param> 
		public ServiceComplexBlockingBehaviour(Controller inner, IServerStateService serverStateService,
			InternalLockState lockState)
		{
			this.lockState = lockState;
			this.serverStateService = serverStateService;
			this.inner = inner;
		}

		#endregion

		#region Методы

		/// <summary> 
		/// Выполняет длительное действие (запись данных в БД) с блокировкой
		/// </summary> 
		/// <param name="sessionId">Идентификатор сессии</param> 
		/// <param name="request">Запрос</param> 
		public override void Execute(Guid sessionId, BaseRequest request)
		{
			// The inner controller runs only while both the server block and the DB block are
			// held.
			if (!SetComplexBlock(request.RequestId, sessionId, lockState))
				return;

			try
			{
				inner.Execute(sessionId, request);
			}
			finally
			{
				ReleaseComplexBlock();
			}
		}

		/// <summary>
		/// The DB block is cleared before the server block, the reverse of the order they were
		/// taken.
		/// </summary>
		private void ReleaseComplexBlock()
		{
			serverStateService.ClearDbBlock();
			serverStateService.ClearServerBlock();
		}

		/// <summary>
		/// The server block is taken first. If the DB block then fails, the server block is rolled
		/// back, so a false result leaves neither block held.
		/// </summary>
		private bool SetComplexBlock(Guid requestId, Guid sessionId, InternalLockState lockState,
			bool shouldNotifyClient = true)
		{
			if (!serverStateService.EnableServerBlock(Resources.OperationTimeoutExceedOperationWillBeCanceled,
				sessionId, requestId, shouldNotifyClient, 5000))
			{
				return false;
			}

			if (!serverStateService.EnableDbBlock(Resources.OperationTimeoutExceedOperationWillBeCanceled,
				sessionId, requestId, lockState, shouldNotifyClient, 5000))
			{
				serverStateService.ClearServerBlock();

				return false;
			}

			return true;
		}

		#endregion
	}
}
