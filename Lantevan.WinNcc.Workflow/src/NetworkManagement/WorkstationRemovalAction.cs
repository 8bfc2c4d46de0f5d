using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.Workflow.NetworkManagement
{
	/// <summary>
	/// Действие удаления рабочей станции
	/// </summary>
	[ObjectAction(ActionType.Delete, typeof(WorkstationDto))]
	public class WorkstationRemovalAction : NetworkNodeRemovalAction
	{
		/// <summary>
		/// Конструктор действия
		/// </summary>
		/// <param name="repository"></param>
		/// <param name="eventsCache"></param>
		public WorkstationRemovalAction(IEntityRepository repository, IEventsCache eventsCache) : base(repository, eventsCache)
		{
		}

		/// <summary>
		/// Удаление сетевых объектов
		/// </summary>
		protected override void DeleteNetworkNode(ActionParameter actionParameter, NetworkNode entity)
		{
			// Committed at once: the coordinator cascade runs this per workstation and then
			// re-queries what remains, so each deletion must be saved first.
			this.Repository.Delete(entity);
			this.Commit();
		}
	}
}
