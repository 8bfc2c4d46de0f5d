/*
 * Deletes a coordinator together with the workstations and endpoints attached to it.
 * DeleteNetworkNode first removes the workstations, then the endpoints, each through its own
 * removal action taken from the service locator. When one child fails, its exception is written to
 * the shared EventsCache and the loop goes on with the next child. The repository is then queried
 * again: the coordinator is deleted and committed only if no workstations or endpoints are left,
 * otherwise an information message is added.
 */
using System;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Settings;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.EventHandling.Common;
using Unity;
using Lantevan.WinNcc.ExceptionHandling;
using Lantevan.WinNcc.Workflow.Properties;
using System.Collections.Generic;

namespace Lantevan.WinNcc.Workflow.NetworkManagement
{
	/// <summary>
	/// Действие удаления координатора
	/// </summary>
	[ObjectAction(ActionType.Delete, typeof(CoordinatorDto))]
	public class CoordinatorRemovalAction : NetworkNodeRemovalAction
	{
		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="repository"></param>
		/// <param name="eventsCache"></param>
		public CoordinatorRemovalAction(IEntityRepository repository, IEventsCache eventsCache)
			: base(repository, eventsCache)
		{
		}

		/// <summary>
		/// Удаление сетевых объектов
		/// </summary>
		protected override void DeleteNetworkNode(ActionParameter actionParameter, NetworkNode entity)
		{
			// The direct cast throws InvalidCastException if the entity passed in is not a
			// Coordinator.
			var coodinator = (Coordinator)entity;
			RemoveWorkstationsAtCoordinator(coodinator, actionParameter);
			RemoveEndpointsAtCoordinator(coodinator, actionParameter);

			// The children are queried again because some child removals may have failed. For
			// example, with 3 workstations where 1 removal threw, the count here is 1 and the
			// coordinator is kept.
			IList<Workstation> workstations = Repository.GetWorkstationsOnCoordinator(coodinator);
			IList<Endpoint> endpoints = Repository.GetEndpointsOnCoordinator(coodinator);
			if (workstations.Count == 0 && endpoints.Count == 0)
			{
				Repository.Delete(entity);
				Commit();
			}
			else
			{
				// No exception is thrown in this case; the caller learns that the coordinator was
				// kept only from this message in EventsCache.
				EventsCache.Add(new InformationData
				{
					MessageType = MessageType.Information,
					Message = Resources.CoordinatorWasNotDeleted
				});
			}
		}

		/// <summary>
		/// Каскадное удаление оконечных узлов с координатора.
		/// </summary>
		private void RemoveEndpointsAtCoordinator(Coordinator coordinator, ActionParameter actionParameter)
		{
			IList<Endpoint> endpoints = Repository.GetEndpointsOnCoordinator(coordinator);
			foreach (Endpoint endpoint in endpoints)
			{
				try
				{
					// Each endpoint gets a newly resolved removal action, which the using block
					// disposes after Run.
					using (var endpointRemoval = ServiceLocator.Current.Resolve<EndpointRemovalAction>())
						endpointRemoval.Run(actionParameter, endpoint);
				}
				catch (Exception ex)
				{
					// A failure is only recorded here and does not stop the loop, so the remaining
					// endpoints are still processed.
					ExceptionHandlerHelper.AddExceptionInfoInEventsData(ex, EventsCache);
				}
			}
		}

		/// <summary>
		/// Каскадное удаление рабочих станций с координатора.
		/// </summary>
		private void RemoveWorkstationsAtCoordinator(Coordinator coordinator, ActionParameter actionParameter)
		{
			IList<Workstation> workstations = Repository.GetWorkstationsOnCoordinator(coordinator);
			foreach (Workstation workstation in workstations)
			{
				try
				{
					using (var workstationRemoval = ServiceLocator.Current.Resolve<WorkstationRemovalAction>())
						workstationRemoval.Run(actionParameter, workstation);
				}
				catch (Exception ex)
				{
					ExceptionHandlerHelper.AddExceptionInfoInEventsData(ex, EventsCache);
				}
			}
		}
	}
}
