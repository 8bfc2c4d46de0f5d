/*
 * Compares an edited DNS segment, given as a DTO, with its stored version to find which DNS server
 * addresses were added or removed. It then asks the repository which network nodes and templates
 * use those addresses and so need updating. Each server-based query first diffs server Ids with
 * GetAddedDnsServerIds and GetRemovedDnsServerIds, then loads matches through IEntityRepository
 * and filters them with private predicates. A null old segment means all the DTO's servers count
 * as added and none as removed. Zone edits are checked separately, and the nested result classes
 * return the Id lists together with the affected objects.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Edm.NHibernate;

namespace Lantevan.WinNcc.Edm.Helpers
{
	public class DnsSegmentAnalyzer
	{
		private readonly IEntityRepository repository;

		public DnsSegmentAnalyzer(IEntityRepository repository)
		{
			this.repository = repository;
		}

		/// <summary>
		/// Returns Ids in the DTO that the old segment lacks, keeping the DTO's order and any
		/// repeats; for example, new {1,2,3} and old {2,4} give [1,3].
		/// </summary>
		public List<int> GetAddedDnsServerIds(DnsSegmentDto newSegmentDto, DnsSegment oldSegment)
		{
			var newDnsServers = newSegmentDto.DnsServers;
			var oldDnsServers = oldSegment == null ? new HashSet<DnsAddress>() : oldSegment.DnsServers;
			var addedDnsServerIds = newDnsServers
								.Where(x => !oldDnsServers.Any(y => y.Id == x.Id))
								.Select(x => x.Id)
								.ToList();
			return addedDnsServerIds;
		}

		/// <summary>
		/// Both repository calls may receive empty Id lists, and Distinct drops nodes that a query
		/// returns more than once.
		/// </summary>
		public DnsSegmentAffectedNodesResult GetNodesRequiresDnsServersModification(DnsSegmentDto newSegmentDto, DnsSegment oldSegment)
		{
			var addedDnsServerIds = GetAddedDnsServerIds(newSegmentDto, oldSegment);
			var removedDnsServerIds = GetRemovedDnsServerIds(newSegmentDto, oldSegment);

			var addedToSegment = repository.GetNetworkNodesWithDnsAddresses(addedDnsServerIds);
			var removedFromSegment = repository.GetNetworkNodesWithDnsAddresses(removedDnsServerIds);

			var addedDnsServerNodesToModify = addedToSegment.Distinct().ToList();
			var removedDnsServerNodesToModify = removedFromSegment.Distinct().ToList();

			return new DnsSegmentAffectedNodesResult { AddedDnsServerIds = addedDnsServerIds, RemovedDnsServerIds = removedDnsServerIds, AddedDnsServerNodesToModify = addedDnsServerNodesToModify, RemovedDnsServerNodesToModify = removedDnsServerNodesToModify };
		}

		/// <summary>
		/// Returns an empty list for a new segment or for unchanged zones; otherwise it returns
		/// every node linked to the old segment's Id, with no further filtering.
		/// </summary>
		public List<NetworkNode> GetNodesRequiresDnsZonesModification(DnsSegmentDto newSegmentDto, DnsSegment oldSegment)
		{
			List<NetworkNode> dnsZoneNodesToModify = new List<NetworkNode>();
			if (oldSegment == null)
			{
				return dnsZoneNodesToModify;
			}

			// The old zones come from a repository query by segment, not from a collection on the
			// segment object.
			if (!IsZonesChanged(newSegmentDto.DnsZones, GetDnsZones(oldSegment)))
			{
				return dnsZoneNodesToModify;
			}

			var nodesToModify = repository.GetNetworkNodesWithDnsSegments(new List<int> { oldSegment.Id });

			return nodesToModify;
		}

		/// <summary>
		/// Returns Ids of the old segment's servers that are missing from the DTO; a null old
		/// segment gives an empty list.
		/// </summary>
		public List<int> GetRemovedDnsServerIds(DnsSegmentDto newSegmentDto, DnsSegment oldSegment)
		{
			var newDnsServers = newSegmentDto.DnsServers;
			var oldDnsServers = oldSegment == null ? new HashSet<DnsAddress>() : oldSegment.DnsServers;
			var removedDnsServerIds = oldDnsServers
								.Where(x => !newDnsServers.Any(y => y.Id == x.Id))
								.Select(x => x.Id)
								.ToList();
			return removedDnsServerIds;
		}

		/// <summary>
		/// Diffs servers as the node query does, but keeps a template only if the matching
		/// predicate says it must change; checkEntireSegmentChange makes those predicates skip
		/// templates whose servers all fall in one changed set.
		/// </summary>
		public DnsSegmentAffectedTemplatesResult GetTemplatesRequiresDnsServersModifications(DnsSegmentDto newSegmentDto, DnsSegment oldSegment, bool checkEntireSegmentChange = true)
		{
			var addedDnsServerIds = GetAddedDnsServerIds(newSegmentDto, oldSegment);
			var removedDnsServerIds = GetRemovedDnsServerIds(newSegmentDto, oldSegment);

			var addedToSegment = repository.GetTemplatesWithDnsAddresses(addedDnsServerIds);
			var removedFromSegment = repository.GetTemplatesWithDnsAddresses(removedDnsServerIds);

			var addedDnsServerTemplatesToModify = addedToSegment.Distinct()
										  .Where(x => TemplateAdditionModificationRequired(x, newSegmentDto.Id, addedDnsServerIds, checkEntireSegmentChange))
										  .ToList();

			var removedDnsServerTemplatesToModify = removedFromSegment.Distinct()
											.Where(x => TemplateDeletionModificationRequired(x, newSegmentDto.Id, removedDnsServerIds, checkEntireSegmentChange))
											.ToList();

			return new DnsSegmentAffectedTemplatesResult { AddedDnsServerIds = addedDnsServerIds, RemovedDnsServerIds = removedDnsServerIds, AddedDnsServerTemplatesToModify = addedDnsServerTemplatesToModify, RemovedDnsServerTemplatesToModify = removedDnsServerTemplatesToModify };
		}

		/// <summary>
		/// Keeps nodes whose DNS servers all lie in the added set, or all lie in the removed set;
		/// nodes with no servers are never kept. The final Distinct stops a node matched by both
		/// checks from appearing twice.
		/// </summary>
		public List<NetworkNode> GetUnmodifiedNodesEntireSegmentChange(DnsSegmentDto newSegmentDto, DnsSegment oldSegment)
		{
			var additionalNodesToModify = new List<NetworkNode>();
			var addedDnsServerIds = GetAddedDnsServerIds(newSegmentDto, oldSegment);
			var removedDnsServerIds = GetRemovedDnsServerIds(newSegmentDto, oldSegment);

			var addedToSegment = repository.GetNetworkNodesWithDnsAddresses(addedDnsServerIds);
			var removedFromSegment = repository.GetNetworkNodesWithDnsAddresses(removedDnsServerIds);

			additionalNodesToModify.AddRange(addedToSegment.Distinct().Where(x => NodeSegmentChanged(x, addedDnsServerIds)));
			additionalNodesToModify.AddRange(removedFromSegment.Distinct().Where(x => NodeSegmentChanged(x, removedDnsServerIds)));

			return additionalNodesToModify.Distinct().ToList();
		}

		/// <summary>
		/// Does the same for templates as GetUnmodifiedNodesEntireSegmentChange does for nodes,
		/// with the same rules for empty server lists and repeats.
		/// </summary>
		public List<TemplateContainer> GetUnmodifiedTempatesEntiredSegmentChange(DnsSegmentDto newSegmentDto, DnsSegment oldSegment)
		{
			var additionalTemplatesToModify = new List<TemplateContainer>();
			var addedDnsServerIds = GetAddedDnsServerIds(newSegmentDto, oldSegment);
			var removedDnsServerIds = GetRemovedDnsServerIds(newSegmentDto, oldSegment);

			var addedToSegment = repository.GetTemplatesWithDnsAddresses(addedDnsServerIds);
			var removedFromSegment = repository.GetTemplatesWithDnsAddresses(removedDnsServerIds);

			additionalTemplatesToModify.AddRange(addedToSegment.Distinct().Where(x => TemplateSegmentChanged(x, addedDnsServerIds)));
			additionalTemplatesToModify.AddRange(removedFromSegment.Distinct().Where(x => TemplateSegmentChanged(x, removedDnsServerIds)));

			return additionalTemplatesToModify.Distinct().ToList();
		}

		private List<DnsZone> GetDnsZones(DnsSegment segment)
		{
			var dnsZones = repository.Query<DnsZone>().Where(x => x.DnsSegment == segment).ToList();
			return dnsZones;
		}

		/// <summary>
		/// Reports a change when the DTO has a zone with Id 0 or below, when a stored zone is
		/// missing from the DTO, or when a zone with a matching Id has a new Name; for example,
		/// stored 5:"a" and new 5:"b" return true in the loop.
		/// </summary>
		private bool IsZonesChanged(List<DnsZoneDto> newZones, List<DnsZone> oldZones)
		{
			if (newZones.Any(x => x.Id <= 0))
			{
				return true;
			}

			if (oldZones.Any(x => !newZones.Any(y => y.Id == x.Id)))
			{
				return true;
			}

			foreach (var dnsZoneDto in newZones)
			{
				var dnsZone = oldZones.FirstOrDefault(x => x.Id == dnsZoneDto.Id);
				if (dnsZone != null && dnsZone.Name != dnsZoneDto.Name)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True only if the node has servers and each one's Id is in addressIds; servers {1,2} give
		/// true for [1,2,7] and false for [1].
		/// </summary>
		private bool NodeSegmentChanged(NetworkNode node, List<int> addressIds)
		{
			var dnsServers = node.DnsServers.ToList();
			if (dnsServers.Count == 0)
			{
				return false;
			}

			return dnsServers.All(
				x => addressIds.Any(y => y == x.Id)
				);
		}

		/// <summary>
		/// When entireSegmentChange is set, a template whose servers were all added is skipped.
		/// Otherwise it needs a change if any server has no segment, or if all of its servers
		/// belong to segmentId.
		/// </summary>
		private bool TemplateAdditionModificationRequired(TemplateContainer template, int segmentId, List<int> addedToSegment, bool entireSegmentChange)
		{
			var dnsServers = template.DnsServers.ToList();
			if (dnsServers.Count == 0)
			{
				return false;
			}

			if (entireSegmentChange)
			{
				if (dnsServers.All(x => addedToSegment.Any(y => y == x.Id)))
				{
					return false;
				}
			}

			if (dnsServers.Any(x => x.DnsSegment == null))
			{
				return true;
			}

			// Reached only when every server has a segment, so reading DnsSegment.Id here cannot
			// hit a null.
			return dnsServers.All(
				x => x.DnsSegment.Id == segmentId);
		}

		/// <summary>
		/// Applies the same rules as TemplateAdditionModificationRequired, using the removed Ids.
		/// </summary>
		private bool TemplateDeletionModificationRequired(TemplateContainer template, int segmentId, List<int> removedFromSegment, bool entireSegmentChange)
		{
			var dnsServers = template.DnsServers.ToList();
			if (dnsServers.Count == 0)
			{
				return false;
			}

			if (entireSegmentChange)
			{
				if (dnsServers.All(x => removedFromSegment.Any(y => y == x.Id)))
				{
					return false;
				}
			}

			if (dnsServers.Any(x => x.DnsSegment == null))
			{
				return true;
			}

			return dnsServers.All(
				x => x.DnsSegment.Id == segmentId);
		}

		/// <summary>
		/// Uses the same test as NodeSegmentChanged: the template needs servers, and each of them
		/// must be in addressIds.
		/// </summary>
		private bool TemplateSegmentChanged(TemplateContainer template, List<int> addressIds)
		{
			var dnsServers = template.DnsServers.ToList();
			if (dnsServers.Count == 0)
			{
				return false;
			}

			return dnsServers.All(
				x => addressIds.Any(y => y == x.Id)
				);
		}

		/// <summary>
		/// The constructor starts every list empty, so callers can read an unfilled result without
		/// null checks.
		/// </summary>
		public class DnsSegmentAffectedNodesResult
		{
			public DnsSegmentAffectedNodesResult()
			{
				AddedDnsServerIds = new List<int>();
				RemovedDnsServerIds = new List<int>();
				AddedDnsServerNodesToModify = new List<NetworkNode>();
				RemovedDnsServerNodesToModify = new List<NetworkNode>();
			}

			public List<int> AddedDnsServerIds { get; set; }
			public List<NetworkNode> AddedDnsServerNodesToModify { get; set; }
			/// <summary>
			/// Recomputed on each read as the union of both node lists with repeats removed.
			/// </summary>
			public List<NetworkNode> AllNodesRequireModification => AddedDnsServerNodesToModify.Union(RemovedDnsServerNodesToModify).Distinct().ToList();
			public List<int> RemovedDnsServerIds { get; set; }
			public List<NetworkNode> RemovedDnsServerNodesToModify { get; set; }
		}

		/// <summary>
		/// Mirrors DnsSegmentAffectedNodesResult for templates, with every list starting empty.
		/// </summary>
		public class DnsSegmentAffectedTemplatesResult
		{
			public DnsSegmentAffectedTemplatesResult()
			{
				AddedDnsServerIds = new List<int>();
				RemovedDnsServerIds = new List<int>();
				AddedDnsServerTemplatesToModify = new List<TemplateContainer>();
				RemovedDnsServerTemplatesToModify = new List<TemplateContainer>();
			}

			public List<int> AddedDnsServerIds { get; set; }
			public List<TemplateContainer> AddedDnsServerTemplatesToModify { get; set; }
			/// <summary>
			/// Recomputed on each read, merging added and removed templates without repeats.
			/// </summary>
			public List<TemplateContainer> AllTemplatesRequireModification => AddedDnsServerTemplatesToModify.Union(RemovedDnsServerTemplatesToModify).Distinct().ToList();
			public List<int> RemovedDnsServerIds { get; set; }
			public List<TemplateContainer> RemovedDnsServerTemplatesToModify { get; set; }
		}
	}
}
