/*
 * Creation action for endpoints, registered for both the Add and Copy action types on EndpointDto.
 * Apart from task loading, all creation logic comes from NetworkNodeCreationAction, which receives
 * the repository, events cache, factories and settings manager.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Settings;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.Workflow.NetworkManagement
{
	/// <summary>
	/// Действие создания оконечного узла.
	/// </summary>
	[ObjectAction(ActionType.Copy, typeof(EndpointDto))]
	[ObjectAction(ActionType.Add, typeof(EndpointDto))]
	public class EndpointCreationAction : NetworkNodeCreationAction
	{
		/// <summary>
		/// Конструктор.
		/// </summary>
		public EndpointCreationAction(IEntityRepository repository, IEventsCache eventsCache, UserFactory userFactory, AppliedTaskRegistrationFactory taskRegistrationFactory, ISettingsManager settingsManager)
			: base(repository, eventsCache, userFactory, taskRegistrationFactory, settingsManager)
		{
		}

		/// <summary>
		/// Загружает задачи из XML-инструкции.
		/// </summary>
		protected override IEnumerable<AppliedTaskElement> LoadTasks(NetworkNode entity, ISettingsManager manager)
		{
			// Returns an empty sequence whatever the entity or settings manager, so no applied
			// tasks are loaded for a created or copied endpoint.
			return Enumerable.Empty<AppliedTaskElement>();
		}
	}
}
