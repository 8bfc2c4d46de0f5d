/*
 * Gives each user of the own network whose collective type identifier is 0 a new identifier taken
 * from the cached network. The work runs in three phases. First, the user ids are read in one
 * transaction. Next, each user is updated in its own transaction. Last, the cached network's
 * CollectiveTypeIdentifier is copied onto the stored own network and the cache is refreshed. All
 * per-user calls share one cachedNetwork instance, so the value the last phase stores is whatever
 * those calls left on it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate.Utils;
using ConverterOperationType = Lantevan.WinNcc.EventHandling.Common.ConverterOperationType;

namespace Lantevan.WinNcc.DosNccConverter
{
    internal class UsersWithNoCollectiveIdentifiersService : BaseConvertingStep
    {

        public UsersWithNoCollectiveIdentifiersService(string winNccConnectionString, ILicenseContainer licenseContainer, ILocalCache localCache) : base(winNccConnectionString, licenseContainer, localCache)
        {
        }

        public override void DoWork()
        {
            try
            {
                Network cachedNetwork = this.LocalCache.GetOwnNetwork();

                List<Int32> userIds;
                using (TransactionalSessionScope ts = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
                using (IEntityRepository repository = RepositoryFactory.CreateWithoutEvents())
                {
                    // The cached instance is attached to this session before it is used in the
                    // query.
                    repository.Attach(cachedNetwork);
                    userIds = GetUsersWithNullCollectiveTypeIdentifier(cachedNetwork, repository);
                    ts.Complete();
                }

                // Each id is handled separately, so one failing user does not stop the others;
                // failures are reported inside SetUserCollectiveTypeIdentifier.
                userIds.ForEach(id => SetUserCollectiveTypeIdentifier(id, cachedNetwork));

                using (TransactionalSessionScope ts = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
                using (IEntityRepository repository = RepositoryFactory.CreateWithoutEvents())
                {
                    // The stored network is reloaded in a fresh session, and the stored entity
                    // then replaces the cached one in LocalCache.
                    Network mergingNetwork = repository.GetOwnNetwork();
                    mergingNetwork.CollectiveTypeIdentifier = cachedNetwork.CollectiveTypeIdentifier;
                    repository.Save();
                    ts.Complete();
                    this.LocalCache.SetNetwork(mergingNetwork);
                }
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "Converter");
                WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.Set, ConverterMessageType.Error, ConverterObjectType.CollectiveType, null, null, null, null));
            }
        }

        /// <summary>
        /// A value of 0 is treated as no identifier. Only ids are returned, so each user is
        /// reloaded in its own transaction later.
        /// </summary>
        private List<Int32> GetUsersWithNullCollectiveTypeIdentifier(Network network, IEntityRepository repository)
        {
            return
                repository.Query<User>()
                    .Where(user => user.Network.Id == network.Id && user.CollectiveTypeIdentifier == 0)
                    .Select(x => x.Id).ToList();
        }

        private void SetUserCollectiveTypeIdentifier(Int32 userId, Network cachedNetwork)
        {
            // Set before anything that can fail after loading, so the error message can name the
            // user. It stays null when Single throws because no user has that id, and the message
            // then falls back to the numeric id.
            String userName = null;
            try
            {
                using (TransactionalSessionScope ts = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
                using (IEntityRepository repository = RepositoryFactory.CreateWithoutEvents())
                {
                    User user = repository.Query<User>().Single(x => x.Id == userId);
                    userName = user.Name;
                    // The number is drawn from the shared cachedNetwork, so it can be drawn even
                    // if this user's save later fails.
                    Int32 newColletctiveTypeIdentifier = cachedNetwork.GetNextCollectiveTypeIdentifier();
                    user.CollectiveTypeIdentifier = newColletctiveTypeIdentifier;
                    repository.Save();
                    ts.Complete();

                    // X4 prints the identifier as four uppercase hex digits; for example, 2603 is
                    // shown as "0A2B".
                    WriteMessage(MessageBuilder.SuccessMessage(ConverterOperationType.Set, ConverterObjectType.CollectiveType, MessageBuilder.Quote(newColletctiveTypeIdentifier.ToString("X4")), ConverterObjectType.User, MessageBuilder.Quote(user.Name), null, null, null));
                }
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "Converter");
                if (userName != null)
                {
                    WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.Set, ConverterMessageType.Error, ConverterObjectType.CollectiveType, null, ConverterObjectType.User, MessageBuilder.Quote(userName), null, null, null));
                }
                else
                {
                    WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.Set, ConverterMessageType.Error, ConverterObjectType.CollectiveType, null, ConverterObjectType.UserWithIdentifier, MessageBuilder.Quote(userId.ToString()), null, null, null));
                }
            }

        }
    }


}
