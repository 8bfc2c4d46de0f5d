/*
 * Extension methods on NetworkNode that build audit participant data, classify the node's runtime
 * type and read key-set and CA-update information. Dates come from NetworkNodeKeyInfo through a
 * repository passed by the caller. Key-binary flags come from an IJournalRepository resolved from
 * the service locator, which is disposed before the method returns. The two date comparisons call
 * GetKeySetDateCreated and GetCAUpdateDateCreated, so each comparison loads NetworkNodeKeyInfo
 * twice.
 */
using System;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Journal;
using Lantevan.WinNcc.Edm.Journals;
using Lantevan.WinNcc.Edm.NHibernate.Extensions;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Contracts.Enumerations;
using Unity;

namespace Lantevan.WinNcc.Edm.Repositories
{
	public static class NetworkNodeExtensions
	{
		/// <summary>
		/// Привести к формату аудита
		/// </summary>
		/// <param name="node">доменный объект</param>
		/// <returns>участник аудита</returns>
		public static ParticipantAuditData AsParticipant(this NetworkNode node)
		{
			// JournalHelper builds the identifier from the network number and the inner network
			// identifier, and the network number is also passed separately.
			return new ParticipantAuditData(
				node.Name,
				JournalHelper.GetIdentifier(node.NetworkNumber, node.InnerNetworkIdentifier),
				node.NetworkNumber,
				node.GetDomainModel());
		}

		public static DateTime? GetCAUpdateDateCreated(this NetworkNode node, IEntityRepository repository)
		{
			return repository.GetById<NetworkNodeKeyInfo>(node.Id).DateFormUpdateCaInfo;
		}

		public static DateTime? GetKeySetDateCreated(this NetworkNode node, IEntityRepository repository)
		{
			return repository.GetById<NetworkNodeKeyInfo>(node.Id).DateFormKeyInfo;
		}

		public static NetworkNodeKeysBinary GetKeysForNode(this NetworkNode node)
		{
			using (var journalRepo = ServiceLocator.Current.Resolve<IJournalRepository>())
				return journalRepo.GetKeyBinaryForNode(node.Id);
		}

		/// <summary>
		/// Uses exact type equality on GetRealType(), so a subclass of Coordinator, Workstation or
		/// Endpoint falls through to Unknown.
		/// </summary>
		public static NetworkNodeType GetNetworkNodeType(this NetworkNode node)
		{
			if (node.GetRealType() == typeof(Coordinator))
				return NetworkNodeType.Coordinator;

			if (node.GetRealType() == typeof(Workstation))
				return NetworkNodeType.Workstation;

			if (node.GetRealType() == typeof(Endpoint))
				return NetworkNodeType.Endpoint;

			return NetworkNodeType.Unknown;
		}

		public static bool HasSingleUser(this NetworkNode node)
		{
			// True only when there is exactly one registered user and that user is linked to
			// exactly one node; a single user attached to two nodes gives false.
			return node.RegisteredUsers.Count() == 1 && node.RegisteredUsers.First().NetworkNodes.Count == 1;
		}

		public static bool IsCADataUpdatesSetNull(this NetworkNode node)
		{
			bool result;
			using (var journalRepo = ServiceLocator.Current.Resolve<IJournalRepository>())
			{
				var binary = journalRepo.GetKeyBinaryForNode(node.Id);
				// A node with no key binary counts as having its CA data updates set null.
				result = (binary == null || binary.IsCADataUpdatesSetNull.Value);
			}
			return result;
		}

		public static bool IsCAUpdateCreatedAfterKeySet(this NetworkNode node, IEntityRepository repository)
		{
			var keyDate = GetKeySetDateCreated(node, repository);
			var caDate = GetCAUpdateDateCreated(node, repository);
			// False when either date is missing, and equal timestamps also give false here because
			// those are reported by IsCAUpdateAndKeySetCreatedAtOneTime.
			return keyDate.HasValue && caDate.HasValue && (caDate.Value > keyDate.Value);
		}

		public static bool IsCAUpdateAndKeySetCreatedAtOneTime(this NetworkNode node, IEntityRepository repository)
		{
			var keyDate = GetKeySetDateCreated(node, repository);
			var caDate = GetCAUpdateDateCreated(node, repository);
			return keyDate.HasValue && caDate.HasValue && (caDate.Value == keyDate.Value);
		}

		public static bool IsKeySetNull(this NetworkNode node)
		{
			bool result;
			using (var journalRepo = ServiceLocator.Current.Resolve<IJournalRepository>())
			{
				var binary = journalRepo.GetKeyBinaryForNode(node.Id);
				// A node with no key binary counts as having a null key set.
				result = (binary == null || binary.IsKeySetNull.Value);
			}
			return result;
		}
	}
}
