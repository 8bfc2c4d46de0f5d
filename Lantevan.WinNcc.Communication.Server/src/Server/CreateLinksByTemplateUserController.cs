/*
 * Creates links for a template user as one long-running operation whose progress goes through
 * OperationProgressNotifier. Both link lists are computed first from one shared repository, and
 * the started notification gets their combined size. The Division and User flags of
 * LinkTemplateType then decide which processors run. Completion is reported in every case before
 * the repository is disposed.
 */
using System.Collections.Generic;
using System.Linq;

using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Communication.Server;
using Lantevan.WinNcc.Communication.Server.Pipelines;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.EventHandling.Server;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Contracts.Enumerations;
using Unity;

namespace Lantevan.WinNcc.Server
{
	/// <summary>
	/// Контроллер для инициализирующих операций <see cref="LongRunningOperationType.LinkByTemplate"/>
	/// </summary>
	public class CreateLinksByTemplateUserController : Controller
	{
		#region Методы

		public override void Execute(System.Guid sessionId, BaseRequest request)
		{
			// This is an as cast, so a request of another type leaves the variable null.
			var linksByTemplateUserRequest = request as Contracts.Requests.LinksByTemplateUserRequest;

			OperationProgressNotifier operationProgressNotifier = new OperationProgressNotifier(SingletonEventPublisher.Instance,
				ServiceLocator.Current.Resolve<IEventsCache>(), sessionId, linksByTemplateUserRequest.RequestId,
				LongRunningOperationType.LinkByTemplate);

			CreateLinksWithDivisionsForTemplateProcessor linksWithDivisionProcessor = new CreateLinksWithDivisionsForTemplateProcessor();
			CreateLinksWithUsersForTemplateProcessor linksWithUsersProcessor = new CreateLinksWithUsersForTemplateProcessor();

			// The repository is shared by both processors and released when the method ends.
			var dataSource = ServiceLocator.Current.Resolve<IEntityRepository>();
			using (dataSource)
			{
			List<UserDivisionLinkByTemplate> linksWithDivision = linksWithDivisionProcessor.GetUserDivisionLinksByTemplate(linksByTemplateUserRequest, dataSource);
			List<TemplateUserLinkInformation> linksWithUser = linksWithUsersProcessor.GetTemplateUserLinksInformations(linksByTemplateUserRequest, dataSource);

			// For example, 4 division links and 6 user links announce 10 steps; the count is taken
			// before the flags are checked.
			operationProgressNotifier.NotifyAboutOperationStarted(linksWithDivision.Count + linksWithUser.Count);
			try
			{
				// HasFlag is used, so a value carrying both flags runs both branches in order,
				// division links first.
				if (linksByTemplateUserRequest.LinkTemplateType.HasFlag(LinkTemplateType.Division)) // связи юзер - подразделение
				{
					// A new processor instance does the work here; the instance created above only
					// built the list.
					CreateLinksWithDivisionsForTemplateProcessor divisionLinkProcessor = new CreateLinksWithDivisionsForTemplateProcessor();

					divisionLinkProcessor.Process(sessionId, linksByTemplateUserRequest, linksWithDivision, operationProgressNotifier, dataSource);
				}

				if (linksByTemplateUserRequest.LinkTemplateType.HasFlag(LinkTemplateType.User)) // связи юзер - юзер
				{
					CreateLinksWithUsersForTemplateProcessor userLinkProcessor = new CreateLinksWithUsersForTemplateProcessor();

					userLinkProcessor.Processor(sessionId, linksByTemplateUserRequest, linksWithUser, operationProgressNotifier, dataSource);
				}
			}
			finally
			{
				// This runs even when a processor throws; the exception then leaves Execute after
				// the using block disposes the repository.
				operationProgressNotifier.NotifyAboutOperationCompleted(true);
			}
			}
		}
		#endregion
	}
}
