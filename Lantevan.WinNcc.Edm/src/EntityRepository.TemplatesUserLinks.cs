/*
 * Answers repository queries about linking users and divisions by copying another user's links as
 * a template, about templates that reference DNS or WINS addresses, and about user links toward
 * trusted networks. Reads take three paths: LINQ over unitOfWork.Query, NHibernate QueryOver on
 * unitOfWork.Session, and stored procedures run through either NHibernate's CreateSqlQuery or
 * Dapper on unitOfWork.GetConnection. Several methods just delegate to UserRepository or
 * NetworkRepository. Long id lists are split into batches before being queried.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.SqlCommand;
using Lantevan.WinNcc.Edm.NHibernate;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Core.Extensions;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Edm
{
    public partial class EntityRepository : IEntityRepository, IDisposable
    {
        public IEnumerable<UserDivisionLinkByTemplate> GetTemplatedDivisionsForLink(int userId, int templateUserId)
        {
            // Keeps the template user's division links whose status is neither NotSet nor
            // DisabledInOwnNetwork, and drops every division the target user already has a link
            // to. Example: if the template is linked to divisions 5 and 7 and the user already has
            // 7, only 5 remains.
            var templateUserLinks = from x in unitOfWork.Query<UserDivisionLink>()
                where x.User.Id == templateUserId &&
                      (int)x.LinkStatus != (int)LinkStatus.NotSet &&
                      (int)x.LinkStatus != (int)LinkStatus.DisabledInOwnNetwork &&
                      !(from p in unitOfWork.Query<UserDivisionLink>()
                        where p.User.Id == userId && p.Division.Id == x.Division.Id
                        select p.Division).Any()
                select new UserDivisionLinkByTemplate
                {
                    Division = x.Division,
                    LinkStatus = x.LinkStatus,
                    IsOwnNetwork = x.Division.Network.IsOwnNetwork
                };

            // The query is returned unexecuted; it runs when the caller enumerates it, so the unit
            // of work must still be open at that point.
            return templateUserLinks;
        }

        public IEnumerable<TemplateUserLinkInformation> GetTemplatedUsersToLink(int userId, int templateUserId)
        {
            // The colon-prefixed names are NHibernate named parameters, bound below by
            // SetParameter.
            const string query = "exec [Ncc].[usp_GetTemplatedUsersToLink] @userId = :userId, " +
                                 "@userTemplateId = :userTemplateId";

            var response = unitOfWork
                .CreateSqlQuery(query)
                .SetParameter("userId", userId)
                .SetParameter("userTemplateId", templateUserId)
                .List<object[]>();

            // Rows are read by column position, so the procedure must return user id, link status
            // id, network id and own user network id as ints in that order, or the casts throw.
            return from x in response
                select new TemplateUserLinkInformation
                {
                    UserId = (int)x[0],
                    LinkStatusId = (int)x[1],
                    NetworkId = (int)x[2],
                    OwnUserNetworkId = (int)x[3],
                };
        }

        public List<TemplateContainer> GetTemplatesUsesDnsSegments(List<int> segmentIds)
        {
            // The segment ids go to the query in groups, with 500 given as the group size.
            return
                new Batcher<int>(segmentIds, 500).Query(
                    ids =>
                    {
                        var disjunction = Restrictions.Disjunction();
                        foreach (var id in ids)
                        {
                            // DnsSegments is matched as text, with the id wrapped in literal "id"
                            // markers. For example, id 42 gives the pattern %id%42%id%. The
                            // disjunction ORs these patterns, so a template matches if it contains
                            // any id in the group.
                            disjunction.Add(Restrictions.Like("DnsSegments", "%id%" + id + "%id%"));
                        }

                        return unitOfWork.Session.QueryOver<TemplateContainer>()
                            .Where(disjunction)
                            .List().ToListIfNull();
                    });
        }

        public List<TemplateContainer> GetTemplatesWithDnsAddresses(IEnumerable<DnsAddress> dnsAddresses)
        {
            return GetTemplatesWithDnsAddresses(dnsAddresses.Select(i => i.Id).ToList());
        }

        public List<TemplateContainer> GetTemplatesWithDnsAddresses(List<int> dnsAddressesIds)
        {
            // An empty id list returns at once instead of building an IN clause with no values.
            if (!dnsAddressesIds.Any())
            {
                return Enumerable.Empty<TemplateContainer>().ToList();
            }

            TemplateContainer templateContainer = null;
            DnsAddress dnsServer = null;
            // The inner join yields one row per matching DNS server, so a template linked to two
            // of the given servers comes back twice. Distinct collapses these duplicates in
            // memory.
            return unitOfWork.Session.QueryOver(() => templateContainer)
                .JoinAlias(t=>t.DnsServers, () => dnsServer, JoinType.InnerJoin)
                .Where(() => dnsServer.Id.IsIn(dnsAddressesIds))
                .List()
                .Distinct()
                .ToList();
        }

        public List<TemplateContainer> GetTemplatesWithWinsAddresses(IEnumerable<WinsAddress> winsAddresses)
        {
            // Follows the same early return, join and de-duplication as the DNS version, using the
            // WINS server ids.
            if (!winsAddresses.Any())
            {
                return Enumerable.Empty<TemplateContainer>().ToList();
            }

            TemplateContainer templateContainer = null;
            WinsAddress winsAddress = null;
            return unitOfWork.Session.QueryOver(() => templateContainer)
                .JoinAlias(t => t.WinsServers, () => winsAddress, JoinType.InnerJoin)
                .Where(() => winsAddress.Id.IsIn(winsAddresses.Select(i=>i.Id).ToList()))
                .List()
                .Distinct()
                .ToList();
        }

        public virtual List<Network> GetTrustedNetworks()
        {
            return NetworkRepository.GetTrustedNetworks();
        }

        public UserDivisionLink GetUserDivisionLink(int userId, int divisionId)
        {
            return UserRepository.GetUserDivisionLink(userId, divisionId);
        }

        public IEnumerable<UserDivisionLink> GetUserDivisionLinksBetweenTwoNodes(NetworkNode firstNode, NetworkNode secondNode)
        {
            return UserRepository.GetUserDivisionLinksBetweenTwoNodes(firstNode, secondNode);
        }

        public List<UserDto> GetUserDtosRegistredOnNetworkNodes(List<int> networkNodesIds)
        {
            // The node ids are passed as one delimited string. For example, [3, 8, 12] becomes
            // "3;8;12" and is sent as @NetworkNodesId.
            var networkNodes = string.Join(";", networkNodesIds);
            const string command = "exec [Ncc].[usp_GetUsersRegistredOnNetworkNodes] @NetworkNodesId";
            var parameters = new
            {
                NetworkNodesId = networkNodes
            };

            // Dapper maps the anonymous object's properties to the procedure parameters by name
            // and maps result columns onto UserDto.
            return unitOfWork.GetConnection().Query<UserDto>(command, parameters).ToList();
        }

        /// <summary>
        /// Получить связь между двумя пользователями
        /// </summary>
        /// <param name="firstUserId">Идентификатор первого пользователя</param>
        /// <param name="secondUserId">Идентификатор второго пользователя</param>
        public UsersLink GetUserLink(int firstUserId, int secondUserId)
        {
            return UserRepository.GetUsersLink(firstUserId, secondUserId);
        }

        /// <summary>
        /// Получить все связи между пользователями между двумя сетевыми объектами
        /// </summary>
        /// <param name="firstNode">Сетевой объект</param>
        /// <param name="secondNode">Сетевой объект</param>
        /// <returns>Связи между пользователями между двумя сетевыми объектами</returns>
        public IEnumerable<UsersLink> GetUserLinksBetweenTwoNodes(NetworkNode firstNode, NetworkNode secondNode)
        {
            return UserRepository.GetUserLinksBetweenTwoNodes(firstNode, secondNode);
        }

        public List<UserUserLinkDto> GetUserLinksByFilter(int userId, IEnumerable<int> networkIds, string nameFilter, int pageNumber, int pageSize)
        {
            const string command = "exec [Ncc].[usp_GetUserLinksByFilter] @NetworkList, @UserId, @NameFilter, @PageNumber, @PageSize";
            var parameters = new
            {
                NetworkList = networkIds.ToDataTable().AsTableValuedParameter("[Ncc].[IntArray]"),
                UserId = userId,
                NameFilter = nameFilter,
                PageNumber = pageNumber,
                PageSize = pageSize
            };
            // Filtering by name and paging are done by the procedure; the page number and size are
            // passed through unchanged.
            return unitOfWork.GetConnection().Query<UserUserLinkDto>(command, parameters).ToList();
        }

        public List<Division> GetUserLinksWithDivisionsInTrustedNetwork(int userId, int trustedNetworkId)
        {
            // Walks the user's division links and keeps only the divisions whose network is the
            // given trusted network.
            return Query<User>()
                .Where(u => u.Id == userId)
                .SelectMany(u => u.UserDivisionLinks)
                .Select(x => x.Division)
                .Where(d => d.Network.Id == trustedNetworkId).ToList();
        }

        public List<User> GetUserLinksWithUsersInTrustedNetwork(int userId, int trustedNetworkId)
        {
            // A link between users has two ends. Where this user is the first end, the other user
            // is SecondLinkedUser; the next query covers the reverse direction.
            var links = Query<User>().Where(user => user.Id == userId).SelectMany(x => x.LinksByFirstUserId)
                .Select(x => x.SecondLinkedUser).Where(x => x.Network.Id == trustedNetworkId).ToList();

            var secondLinks = Query<User>().Where(user => user.Id == userId).SelectMany(x => x.LinksBySecondUserId)
                .Select(x => x.FirstLinkedUser).Where(x => x.Network.Id == trustedNetworkId).ToList();

            // Union merges both directions and drops a user who appears at both ends.
            return links.Union(secondLinks).ToList();
        }

        public IEnumerable<User> GetUsersAreNotInExportRegisterInNetworkNode(int networkNodeId, int trustedNetworkId)
        {
            // Selects users in any collective at the node who are not yet among the users exported
            // to the trusted network.
            var queryable = Query<User>().Where(u => u.Collectives.Any(c=>c.NetworkNode.Id == networkNodeId)
                                                         && u.ExportedNetworks.Any(n => n.Id == trustedNetworkId) == false);

            return queryable.ToList();
        }

        public List<User> GetUsersByIdList(List<int> idList)
        {
            // The ids are split into batches, and each batch is loaded through
            // GetNetworkObjectByIds.
            return Batch(idList).Query(GetNetworkObjectByIds<User>);
        }

        public IEnumerable<int> GetUsersFromNetworkNodeRegisteredInExport(
            int networkNodeId, 
            int trustedNetworkId)
        {
            return UserRepository.GetUsersFromNetworkNodeRegisteredInExport(networkNodeId, trustedNetworkId);
        }

        public List<UserDto> GetUsersLinkedWithDivisionsInOtherNetwork(int firstNetworkId, int secondNetworkId)
        {
            string query = "exec [Ncc].[usp_GetUsersLinkedWithDivisionsInOtherNetwork] @FirstNetworkId, " +
                           "@SecondNetworkId";
            // Runs the procedure through Dapper, passing both network ids by name.
            return unitOfWork.GetConnection().Query<UserDto>(query, new
            {
                FirstNetworkId = firstNetworkId,
                SecondNetworkId = secondNetworkId
            }).ToList();
        }
    }
}
