/*
 * Sets the collective type identifier of users from the import UserList table. GetUsersFromDb
 * selects user and collective type pairs and parses each into a network number, a user identifier
 * and a collective type number. ProcessDosCollectiveIdentifiers then updates each matching user in
 * its own transaction. Misses and failures are reported through WriteMessage and do not stop the
 * loop.
 */
using System;
using System.Collections.Generic;
using Stubs.SqlServer;
using System.Globalization;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.DosNccConverter
{
    [TempExportConvertionDescription("IDsOfUsersAndDepartments", "IDsOfUsersAndDepartments")]
    internal class UserCollectiveTypeConverter : BaseConverter
    {
        public UserCollectiveTypeConverter(string winNccConnectionString, SqlConnection winNccConnection, ILicenseContainer licenseContainer, ILocalCache localCache) : base(winNccConnectionString, winNccConnection, licenseContainer, localCache)
        {
        }

        public override void DoWork()
        {
            ProcessDosCollectiveIdentifiers();
        }

        private List<UserCollectiveInfo> GetUsersFromDb()
        {
            // The CTE counts distinct (Id_UG, Id_Abn) pairs per Id_UG and keeps only groups with
            // exactly one user. For example, if Id_UG G holds users A and B, G is dropped; if it
            // holds only A, A's row is returned, but only where Main is '1'.
            const string cmd = @"
with ug as (
	--находим идентификторы ТК, на которых зарегистрирован 1 пользователь
    select Id_UG 
    from (select distinct Id_UG, Id_Abn from [Import].UserList) AS AbnUG 
    group by Id_UG
	having COUNT(*) = 1
)
-- берем пользователей, которые не входят в ГП и у которых есть главный коллектив
select distinct ul.Id_UG, UL.Id_Abn 
from [Import].UserList AS ul 
join ug on ug.Id_UG = ul.Id_UG
where ul.Main = '1'";
            var users = new List<UserCollectiveInfo>();
            using (var connection = OpenConnection())
            using (var command = SqlHelper.CreateCommandWithSpecificTimeout(connection, 600))
            {
                command.CommandText = cmd;
                try
                {
                    using (var sqlDataReader = command.ExecuteReader())
                    {
                        var abnIdOrdinal = sqlDataReader.GetOrdinal("Id_Abn");
                        var collectiveTypeIdOrdinal = sqlDataReader.GetOrdinal("Id_UG");
                        while (sqlDataReader.Read())
                        {
                            var userId = sqlDataReader.GetString(abnIdOrdinal);
                            var colletiveTypeId = sqlDataReader.GetString(collectiveTypeIdOrdinal);
                            var userColletiveInfo = UserCollectiveInfo.Create(userId, colletiveTypeId);
                            // Rows whose ids cannot be parsed come back as null and are skipped
                            // without any message.
                            if (userColletiveInfo != null)
                                users.Add(userColletiveInfo);
                        }
                        return users;
                    }
                }
                catch (Exception ex)
                {
                    WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.DosNccFetch, ConverterMessageType.Error,
                                                             ConverterObjectType.CollectiveType,
                                                             null, ex.Message, null, null));
                    WinNccLogger.WriteError(ex, "Converter");
                }
            }
            // Reached after an exception, so any users parsed before the failure are still
            // returned and processed.
            return users;
        }

        private void ProcessDosCollectiveIdentifiers()
        {
            foreach (var user in GetUsersFromDb())
            {
                ProcessRecordWithDosCollectiveTypeIdentifier(user);
            }
        }

        private void ProcessRecordWithDosCollectiveTypeIdentifier(UserCollectiveInfo userCollectiveInfo)
        {
            // Each user has its own transaction, so a failure rolls back only that user's change.
            using (var createScope = UnitOfWork.OpenInTransaction(System.Data.IsolationLevel.ReadCommitted))
            {
                try
                {
                    var repository = RepositoryFactory.CreateWithoutEvents();
                    var currentNetwork = this.LocalCache.GetNetwork(userCollectiveInfo.NetworkNumber);
                    ThrowIfNetworkIsNull(currentNetwork, userCollectiveInfo.NetworkNumber);

                    var user = GetNetworkObjectByNetworkAndIdentifier<User>(currentNetwork.Id, userCollectiveInfo.InnerNetworkIdentifier, repository);
                    if (user != null)
                    {
                        user.CollectiveTypeIdentifier = userCollectiveInfo.ColletiveTypeId;
                        repository.Save();
                        WriteMessage(MessageBuilder.CustomMessage(ConverterOperationType.Set, ConverterMessageType.Successful,
                            string.Format(Properties.Resources.UserIsGivenAnTK, user.Name, user.NetworkNumber, userCollectiveInfo.ColletiveTypeId),
                                                                  null, null));
                    }
                    else
                    {
                        WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.Find, ConverterMessageType.Error, ConverterObjectType.UserWithIdentifier, MessageBuilder.Quote(userCollectiveInfo.InnerNetworkIdentifier.ToString()), null, null, null));
                    }
                    // Completed also when the user was not found; nothing was changed in that
                    // case.
                    createScope.Complete();
                }
                catch (Exception ex)
                {
                    WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.Parse, ConverterMessageType.Error,
                        ConverterObjectType.User, null, ex.Message, null, null));
                    WinNccLogger.WriteError(ex, "Converter");
                }

            }

        }

        /// <summary>
        /// Parses the DOS-format id strings. Each of the two numeric ids is the hexadecimal value
        /// of characters 4 to 7. For example, a userId of "00010A2B" gives InnerNetworkIdentifier
        /// 0x0A2B = 2603.
        /// </summary>
        private sealed class UserCollectiveInfo
        {
            private UserCollectiveInfo(string userId, string collectiveTypeId)
            {
                InnerNetworkIdentifier =
                   int.Parse(userId.Substring(4, 4), NumberStyles.HexNumber);
                ColletiveTypeId = int.Parse(collectiveTypeId.Substring(4, 4),
                                            NumberStyles.HexNumber);
                // The network number comes from userId and is the key used for the LocalCache
                // network lookup.
                NetworkNumber = DosNccFieldParser.ConvertToInteger(userId, 0, 4, true);
            }

            public int ColletiveTypeId { get; private set; }

            public int InnerNetworkIdentifier { get; private set; }

            public int NetworkNumber { get; private set; }

            /// <summary>
            /// Any parse failure, such as a string shorter than 8 characters or non-hex text,
            /// yields null instead of an exception.
            /// </summary>
            public static UserCollectiveInfo Create(string userId, string collectiveTypeId)
            {
                try
                {
                    return new UserCollectiveInfo(userId, collectiveTypeId);
                }
                catch
                {
                    return null;
                }
            }
        }
    }
}
