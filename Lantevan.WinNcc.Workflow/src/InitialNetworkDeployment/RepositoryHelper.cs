/*
 * Holds the static queries the deployment steps use to find the own network and the coordinators
 * or workstations that belong to it. It is also where those steps obtain their repositories.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Workflow.InitialNetworkDeployment
{
	class RepositoryHelper
	{
		#region Methods

		internal static IEnumerable<Coordinator> GetDetachedCoordinatorsForOwnNetwork()
		{
			using (IEntityRepository repository = GetRepositoryForInitialNetworkDeployment())
			{
				Network ownNetwork = GetOwnNetwork(repository);
				var queryObject = new QueryObject
				                  {
					                  TargetType = DomainModel.Coordinator
				                  };
				// Keeps only coordinators whose Network property equals the own network id.
				queryObject.Filters.AddProperty("Network", ownNetwork.Id);
				var result = repository.GetEntityObjectsByQuery<Coordinator>(queryObject);
				return result;
			}
		}

		internal static IEnumerable<Workstation> GetDetachedWorkstationsForOwnNetwork(IEntityRepository repository)
		{
			Network ownNetwork = GetOwnNetwork(repository);
			var queryObject = new QueryObject
			                  {
				                  TargetType = DomainModel.Workstation
			                  };
			queryObject.Filters.AddProperty("Network", ownNetwork.Id);
			return repository.GetEntityObjectsByQuery<Workstation>(queryObject);
		}
		/// <summary>
		/// Opens its own repository and disposes it once the query returns; the overload above
		/// works on the caller's repository instead.
		/// </summary>
		internal static IEnumerable<Workstation> GetDetachedWorkstationsForOwnNetwork()
		{
			using (IEntityRepository repository = GetRepositoryForInitialNetworkDeployment())
			{
				return GetDetachedWorkstationsForOwnNetwork(repository);
			}
		}

		internal static Network GetOwnNetwork(IEntityRepository repository)
		{
			var netQuery = new QueryObject(DomainModel.Network);
			netQuery.Filters["IsOwnNetwork"] = true;
			// Returns null when no network is flagged as own; if several are flagged, the first
			// one returned by the query is used.
			return repository.GetEntityObjectsByQuery<Network>(netQuery).FirstOrDefault();
		}

		internal static IEntityRepository GetRepositoryForInitialNetworkDeployment()
		{
			// Every repository in the deployment steps comes from here, so a change here affects
			// all of them.
			return RepositoryFactory.CreateWithoutEvents();
		}


		#endregion
	}
}
