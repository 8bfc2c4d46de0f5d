using System;

using Lantevan.WinNcc.Communication.Server.Pipelines;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.Contracts.Requests;

namespace Lantevan.WinNcc.Communication.Server
{
	/// <summary>
	/// Поведение блокировки сервиса
	/// </summary>
	public class ServiceBlockingBehaviour : Controller
	{
		#region Поля

		private readonly Controller inner;
		private readonly string message;
		private readonly IServerStateService serverStateService;

		#endregion

		#region Конструкторы

		/// <summary>
		/// Создает новый экземляр класса ServiceBlockingBehaviour
		/// </summary>
		/// <param name="inner">Контроллер, которому предоставляются команды при входящих запросах</param>
		/// <param name="serverStateService">Сервис состояния сервера</param>
		/// <param name="message">Сообщение об ошибке выполнения</param>
		public ServiceBlockingBehaviour(Controller inner, IServerStateService serverStateService, string message)
		{
			this.message = message;
			this.serverStateService = serverStateService;
			this.inner = inner;
		}

		#endregion

		#region Методы

		/// <summary>
		/// Выполняет тяжелую длительную операцию с блокировкой
		/// </summary>
		/// <param name="sessionId">Идентификатор сессии</param>
		/// <param name="request">Запрос</param>
		public override void Execute(Guid sessionId, BaseRequest request)
		{
			// If the block cannot be acquired within 5000 ms, the request is dropped without
			// running the inner controller.
			if (!serverStateService.EnableServerBlock(message, sessionId, request.RequestId,
				true, 5000))
			{
				return;
			}

			try
			{
				// The block is held for the whole inner call and is released in finally, even if
				// that call throws.
				inner.Execute(sessionId, request);
			}
			finally
			{
				serverStateService.ClearServerBlock();
			}
		}

		#endregion
	}
}
