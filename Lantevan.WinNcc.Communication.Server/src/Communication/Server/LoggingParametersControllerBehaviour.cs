namespace Lantevan.WinNcc.Communication.Server
{
    using System;
    using Pipelines;
    using Core;
    using Contracts.Requests;

    /// <summary>Поведение контроллера записывающего параметры запроса на контроллер в журнал проекта.</summary>
    public class LoggingParametersControllerBehaviour : Controller
    {
        #region poles

        /// <summary>Вложенный контроллер.</summary>
        private readonly Controller inner;

        #endregion

        /// <summary>Конструктор.</summary>
        /// <param name="inner">Вложенный контроллер.</param>
        public LoggingParametersControllerBehaviour(Controller inner)
        {
            this.inner = inner;
        }

        /// <summary>Execute operation.</summary>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <param name="request">Параметры запроса.</param>
        public override void Execute(Guid sessionId, BaseRequest request)
        {
            // Parameters are logged before the inner controller runs, so they are recorded even if
            // execution throws.
            WinNccLogger.WriteMethodParameters(request, "NetworkManagement");
            this.inner.Execute(sessionId, request);
        }
    }
}
