using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.Workflow.NetworkManagement
{
	/// <summary>
	/// Действие удаления оконечного узла.
	/// </summary>
	[ObjectAction(ActionType.Delete, typeof(EndpointDto))]
	public class EndpointRemovalAction : NetworkNodeRemovalAction
	{
		/// <summary>
		/// Конструктор действия
		/// </summary>
		/// <param name="repository"></param>
		/// <param name="eventsCache"></param>
		public EndpointRemovalAction(IEntityRepository repository, IEventsCache eventsCache) : base(repository, eventsCache)
		{
		}

		/// <summary>
		/// Удаление сетевых объектов
		/// </summary>
		protected override void DeleteNetworkNode(ActionParameter actionParameter, NetworkNode entity)
		{
			// Committed at once: the coordinator cascade runs this per endpoint and then
			// re-queries, so each deletion must be saved before that check.
			this.Repository.Delete(entity);
			this.Commit();
		}
	}
}
