/*
 * Reads users, user-division links and user-to-user links, mostly through stored procedures and
 * raw SQL. Rows are read by column position or by alias and copied onto entities obtained through
 * Load or LoadById, so values from the database overwrite what those entities held in the session.
 * The user link lookup works like the node link lookup: it searches the link table in both
 * directions, then falls back to the first user's FreshLinks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.EventHandling.Common;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.SqlCommand;
using NHibernate.Transform;

namespace Lantevan.WinNcc.Edm
{
    public class UserRepository : Repository<User>
    {
        public UserRepository(UnitOfWork unitOfWork)
            : base(unitOfWork)
        {
        }

        /// <summary>
        /// Collects the aliases of every other user in the current user's network; the current
        /// user's own aliases are excluded.
        /// </summary>
        public string[] GetOtherUsersAliases(User currentUser)
        {
            return UnitOfWork.Query<UserAlias>()
                .Where(x => x.User.Id != currentUser.Id && x.User.Network.Id == currentUser.Network.Id)
                .Select(x => x.Name)
                .ToArray();
        }

        public UserDivisionLink GetUserDivisionLink(int userId, int divisionId)
        {
            // Returns null when the user and division have no link.
            return UnitOfWork.Query<UserDivisionLink>().FirstOrDefault(x => x.User.Id == userId && x.Division.Id == divisionId);
        }

        public IList<UserDivisionLink> GetUserDivisionLinks(int userId)
        {
            return UnitOfWork.Query<UserDivisionLink>().Where(x => x.User.Id == userId).ToList();
        }

        /// <summary>
        /// Procedure rows are read by position: 0 link id, 1 user id, 2 division id, 3 update time,
        /// 4 status, 5 change stamp. ToList runs the Load calls and assignments at once, inside
        /// this call.
        /// </summary>
        public IEnumerable<UserDivisionLink> GetUserDivisionLinksBetweenTwoNodes(NetworkNode firstNode, NetworkNode secondNode)
        {
            string sql = "EXEC [Ncc].[usp_GetUserDivisionLinksBetweenTwoNodes] @ownNodeId =:ownNodeId,@trustedNodeId=:trustedNodeId,@OwnNetworkId=:OwnNetworkId,@trustedNetwrokId = :trustedNetwrokId";
            IList<object[]> result = UnitOfWork.CreateSqlQuery(sql)
                .SetParameter("ownNodeId", firstNode.Id)
                .SetParameter("trustedNodeId", secondNode.Id)
                .SetParameter("OwnNetworkId", firstNode.NetworkId)
                .SetParameter("trustedNetwrokId", secondNode.NetworkId)
                .List<object[]>();

            return result
                .Select(x =>
                        {
                            UserDivisionLink userDivisionLink = UnitOfWork.Load<UserDivisionLink>((int)x[0]);
                            userDivisionLink.User = UnitOfWork.Load<User>((int)x[1]);
                            userDivisionLink.Division = UnitOfWork.Load<Division>((int)x[2]);
                            userDivisionLink.UpdateDateTime = (DateTime)x[3];
                            userDivisionLink.LinkStatus = (LinkStatus)x[4];
                            userDivisionLink.ChangeStamp = (byte[])x[5];
                            return userDivisionLink;
                        })
                .ToList();
        }

        /// <summary>
        /// Reads rows in the same positional layout as GetUserDivisionLinksBetweenTwoNodes. The
        /// Select is not materialized, so the Load calls and assignments run each time the result
        /// is enumerated, and they need the unit of work to still be open at that point.
        /// </summary>
        public IEnumerable<UsersLink> GetUserLinksBetweenTwoNodes(NetworkNode firstNode, NetworkNode secondNode)
        {
            string sql = "EXEC [Ncc].[usp_GetUserLinksBetweenTwoNodes] @ownNodeId =:ownNodeId,@trustedNodeId=:trustedNodeId,@OwnNetworkId=:OwnNetworkId,@trustedNetwrokId = :trustedNetwrokId";
            IList<object[]> result = UnitOfWork.CreateSqlQuery(sql)
                .SetParameter("ownNodeId", firstNode.Id)
                .SetParameter("trustedNodeId", secondNode.Id)
                .SetParameter("OwnNetworkId", firstNode.NetworkId)
                .SetParameter("trustedNetwrokId", secondNode.NetworkId)
                .List<object[]>();

            IEnumerable<UsersLink> usersLinks = result
                .Select(x =>
                        {
                            UsersLink userLink = UnitOfWork.Load<UsersLink>((int)x[0]);
                            // Requires both linked users on the loaded link to be non-null; the
                            // ids stored here are used below to load the user entities that
                            // replace them.
                            userLink.FirstLinkedUser.Id = (int)x[1];
                            userLink.SecondLinkedUser.Id = (int)x[2];
                            userLink.UpdateDateTime = (DateTime)x[3];
                            userLink.LinkStatus = (LinkStatus)x[4];
                            userLink.ChangeStamp = (byte[])x[5];
                            userLink.FirstLinkedUser = UnitOfWork.Load<User>(userLink.FirstLinkedUser.Id);
                            userLink.SecondLinkedUser = UnitOfWork.Load<User>(userLink.SecondLinkedUser.Id);
                            return userLink;
                        });

            return usersLinks;
        }

        /// <summary>
        /// Returns distinct linkable object ids from collectives on the node, excluding the node's
        /// own id, that are switched on (IsOn=1) and appear in the export to the trusted network.
        /// </summary>
        public IEnumerable<int> GetUsersFromNetworkNodeRegisteredInExport(int networkNodeId, int trustedNetworkId)
        {
            string sql = "SELECT distinct C.LinkableNetworkObjectID FROM Ncc.Collective as C, Ncc.ExportedObject as E " +
                         "WHERE C.NetworkNodeID= :networkNodeId and C.LinkableNetworkObjectID!= :networkNodeId " +
                         "and E.NetworkId= :trustedNetworkId and E.NetworkObjectId=LinkableNetworkObjectID and C.IsOn=1 ";
            // выборка только идентификаторов позволяет избежать проблем T-SQL синтаксиса при выборке типа nvarchar(max) с фильтром DISTINCT
            return UnitOfWork.CreateSqlQuery(sql)
                                   .SetParameter("trustedNetworkId", trustedNetworkId)
                                   .SetParameter("networkNodeId", networkNodeId)
                                   .List<int>();
        }

        public IEnumerable<User> GetUsersFromOwnNetworkWithoutCollectiveTypeIdentifier()
        {
            // The SQL is just the procedure name, without exec.
            string sql = "[Ncc].[usp_GetUsersFromOwnNetworkWithoutCollectiveTypeIdentifier]";
            IList<Hashtable> results = UnitOfWork.CreateSqlQuery(sql).SetResultTransformer(Transformers.AliasToEntityMap).List<Hashtable>();

            var users = new List<User>();
            // Each row is a Hashtable keyed by alias, and a Hashtable is case sensitive, so "ID"
            // here must match the procedure's alias. A missing key yields null, and the int casts
            // then throw.
            foreach (Hashtable result in results)
            {
                User user = LoadById((int)result["ID"]);
                user.ChangeStamp = (byte[])result["ChangeStamp"];
                user.PasswordData = (byte[])result["PasswordData"];
                user.PasswordDataVersion = (int?)result["PasswordDataVersion"];      
                // Convert.ToBoolean accepts a bool or a number and returns false for null.
                user.IssueCertificate = Convert.ToBoolean(result["IssueCertificate"]);
                user.KeyDiskStatusID = (int)result["KeyDiskStatusID"];
                user.InnerNetworkIdentifier = (int)result["InnerNetworkIdentifier"];
                user.CollectiveTypeIdentifier = (int)result["CollectiveTypeIdentifier"];
                user.Id = (int)result["ID"];      

                // Description may be null and is then left unchanged; Name has no check and must
                // be present.
                if (result["Description"] != null)
                {
                    user.Description = result["Description"].ToString();
                }

                user.Name = result["Name"].ToString();
                users.Add(user);
            }

            return users;
        }

        /// <summary>
        /// Fills users the same way as GetUsersFromOwnNetworkWithoutCollectiveTypeIdentifier, but
        /// the key is "Id" instead of "ID", it reads AdministratorAuthority, and it skips
        /// InnerNetworkIdentifier.
        /// </summary>
        public IList<User> GetUsersWithOneNetworkNodeInExport(int networkNodeId, int trustedNetworkId)
        {
            string sql = "exec [Ncc].[usp_GetUsersWithOneNetworkNodeInExport] @NetworkNodeId = :NetworkNodeId, @TrustedNetworkId= :TrustedNetworkId";
            IList<Hashtable> results = UnitOfWork.CreateSqlQuery(sql)
                                .SetParameter("NetworkNodeId", networkNodeId)
                                .SetParameter("TrustedNetworkId", trustedNetworkId)
                                .SetResultTransformer(Transformers.AliasToEntityMap)
                                .List<Hashtable>();

            var users = new List<User>();
            foreach (Hashtable result in results)
            {
                User user = LoadById((int)result["Id"]);
                user.ChangeStamp = (byte[])result["ChangeStamp"];
                user.PasswordData = (byte[])result["PasswordData"];
                user.PasswordDataVersion = (int?)result["PasswordDataVersion"];      
                user.IssueCertificate = Convert.ToBoolean(result["IssueCertificate"]);
                user.KeyDiskStatusID = (int)result["KeyDiskStatusID"];
                user.AdministratorAuthority = Convert.ToBoolean(result["AdministratorAuthority"]);
                user.CollectiveTypeIdentifier = (int)result["CollectiveTypeIdentifier"];
                user.Id = (int)result["Id"];

                if (result["Description"] != null)
                {
                    user.Description = result["Description"].ToString();
                }

                user.Name = result["Name"].ToString();
                users.Add(user);
            }
            return users;
        }

        internal User GetUserByName(string userName, int networkIdentifier)
        {
            // Returns null when the network has no user with that name.
            return Query().FirstOrDefault(x => x.Name == userName && x.Network.Id == networkIdentifier);
        }

        /// <summary>
        /// Checks the database first, in either order of the two users, without the ChangeStamp
        /// check used for nodes. If no row is found, it searches the first user's FreshLinks, and
        /// it returns null when that user does not exist.
        /// </summary>
        internal UsersLink GetUsersLink(int user1Id, int user2Id)
        {
            int? linkIdOrNull = GetUsersLinkId(user1Id, user2Id);
            if (linkIdOrNull != null)
            {
                return UnitOfWork.Get<UsersLink>(linkIdOrNull.Value);
            }

            User firstUser = UnitOfWork.Get<User>(user1Id);
            if (firstUser == null)
                return null;
            return firstUser.FreshLinks.FirstOrDefault(
                x => (x.FirstLinkedUser.Id == user1Id && x.SecondLinkedUser.Id == user2Id) || (x.FirstLinkedUser.Id == user2Id && x.SecondLinkedUser.Id == user1Id));
        }

        /// <summary>
        /// Проверяет существование связи указанных пользователей
        /// </summary>
        internal bool IsUsersLink(int user1Id, int user2Id)
        {
            // Checks only the database table; links held only in FreshLinks are not seen.
            return GetUsersLinkId(user1Id, user2Id) != null;
        }

        private int? GetUsersLinkId(int user1Id, int user2Id)
        {
            // Both orders of the two user ids are matched; the result is null when no row exists.
            string sql = "SELECT link.ID FROM Ncc.User_User_Link link " +
                "WHERE ((link.User1ID = :FirstUserId AND link.User2ID = :SecondUserId) OR (link.User1ID = :SecondUserId AND link.User2ID = :FirstUserId))";
            int? result = UnitOfWork.CreateSqlQuery(sql)
                .SetParameter("FirstUserId", user1Id)
                .SetParameter("SecondUserId", user2Id)
                .UniqueResult<int?>();
            return result;
        }
    }
}
