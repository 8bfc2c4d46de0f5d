/*
 * Wraps another Controller. Before the wrapped Execute runs, it stores the incoming request's id
 * in the IRequestInfo resolved from the service locator.
 */
using System;
using Lantevan.WinNcc.Communication.Server.Pipelines;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Core.Logging;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Wrappers;
using Unity;

namespace Lantevan.WinNcc.Communication.Server.Controllers
{
    public class RequestInfoBehavior : Controller
    {
        private readonly Controller inner;

        /// <summary>
        /// Initializes an instance of <see cref="RequestInfoBehavior"/>.
        /// </summary>
        /// <param name="inner">Inner.</param>
        public RequestInfoBehavior(Controller inner)
        {
            this.inner = inner;
        }

        /// <summary>
        /// Выполняет команду.
        /// </summary>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <param name="request">Запрос</param>
        public override void Execute(Guid sessionId, BaseRequest request)
        {
            // The id is set before delegating, so code run by the inner controller can read it
            // from IRequestInfo, provided the container hands out this same instance.
            var requestInfo = ServiceLocator.Current.Resolve<IRequestInfo>();
            requestInfo.RequestId = request.RequestId;

            inner.Execute(sessionId, request);
        }
    }

}
